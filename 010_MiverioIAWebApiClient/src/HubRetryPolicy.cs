/*
 * Gives SignalR reconnect delays that never end in null, so retrying never stops.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;

namespace Miverio.IA.WebApiClient
{
    public class HubRetryPolicy : IRetryPolicy
    {
        public TimeSpan? NextRetryDelay(RetryContext retryContext)
        {
            // Integer division buckets retries by fifty. Counts 0–49 wait 1 second, 50–249 wait 30
            // seconds, and 250 or more wait a minute.
            var step = retryContext.PreviousRetryCount / 50;
            if (step < 1)
                return TimeSpan.FromSeconds(1);
            else if (step < 5)
                return TimeSpan.FromSeconds(30);
            else
                return TimeSpan.FromMinutes(1);
        }
    }
}
