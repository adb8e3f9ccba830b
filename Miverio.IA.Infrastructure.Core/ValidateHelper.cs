namespace Miverio.IA.Infrastructure.Core
{
    public static class ValidateHelper
    {
        /// <summary>
        /// An error text when value's length is outside range [min, max], else an empty string.
        /// </summary>
        public static string ValidateStringLength(string value, string name, int[] range)
        {
            int length = value?.Length ?? 0;
            if (length < range[0] || length > range[1])
            {
                return string.Format("{0}长度应为{1}到{2}个字符", name, range[0], range[1]);
            }
            return string.Empty;
        }
    }
}
