/*
 * Attached properties that keep a diagram connection's route points and an attached point list in
 * step. When IsAttachConnector is turned on, releasing the left mouse button over the connection
 * copies its ConnectionPoints into ConnectorPoints. Turning IsSelectedExt on does the same copy
 * once. Assigning ConnectorPoints from elsewhere merges those points into the connection. Every
 * callback ignores objects that are not a RadDiagramConnection.
 */
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using EvroNix.Web.Contract;
using Miverio.IA.WebApiClient;
using EvroNix.AttachFileManage;
using RelationshipDepict.Dto;


namespace RelationshipDepict.ReadOnly
{
    public static class ConnectionBehavior
    {
        public static bool GetIsAttachConnector(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAttachConnectorProperty);
        }

        public static void SetIsAttachConnector(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAttachConnectorProperty, value);
        }

        /// <summary>
        /// Defaults to false, so no mouse handler is attached until the property is set to true.
        /// </summary>
        public static readonly DependencyProperty IsAttachConnectorProperty =
          DependencyProperty.RegisterAttached("IsAttachConnector", typeof(bool), typeof(ConnectionBehavior),
          new PropertyMetadata(false, IsAttachConnectorChanged));

        private static void IsAttachConnectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDiagramConnection connection = d as RadDiagramConnection;

            if (connection != null)
            {
                object val = e.NewValue;
                // Removing a handler that was never added does nothing, so setting false first is
                // harmless.
                if (val is bool && (bool)val)
                {
                    connection.MouseLeftButtonUp += Cnt_MouseLeftButtonUp;
                }
                else
                {
                    connection.MouseLeftButtonUp -= Cnt_MouseLeftButtonUp;
                }
            }
        }

        private static void Cnt_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RadDiagramConnection connection = sender as RadDiagramConnection;
            // An empty route is never pushed, so a stored point list is not replaced by an empty
            // one.
            if (connection != null && connection.ConnectionPoints.Count > 0)
            {
                // The value is the connection's own collection, so the change callback finds every
                // point already present and adds nothing. Setting the same collection reference
                // again does not raise the callback.
                SetConnectorPoints(connection, connection.ConnectionPoints);
            }
        }

        public static IList<Point> GetConnectorPoints(DependencyObject obj)
        {
            return (IList<Point>)obj.GetValue(ConnectorPointsProperty);
        }

        public static void SetConnectorPoints(DependencyObject obj, IList<Point> value)
        {
            obj.SetValue(ConnectorPointsProperty, value);
        }

        /// <summary>
        /// No default value is given, so the property starts as null and the callback skips null
        /// values.
        /// </summary>
        public static readonly DependencyProperty ConnectorPointsProperty =
           DependencyProperty.RegisterAttached("ConnectorPoints", typeof(IList<Point>), typeof(ConnectionBehavior),
              new FrameworkPropertyMetadata(OnConnectorPointsChanged));

        private static void OnConnectorPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDiagramConnection connection = d as RadDiagramConnection;

            if (connection != null)
            {
                IList<Point> pts = e.NewValue as IList<Point>;
                if (pts != null)
                {
                    foreach (var pt in pts)
                    {
                        // Points compare by coordinates, so duplicates are skipped and new points
                        // go at the end. For example, with existing (0,0),(10,5) and incoming
                        // (10,5),(20,5), only (20,5) is added. Nothing is ever removed.
                        if (!connection.ConnectionPoints.Contains(pt))
                        {
                            connection.ConnectionPoints.Add(pt);
                        }
                    }
                }
            }
        }

        #region 完成初始化后 关系划线  bool GetIsSelectedExt
        public static bool GetIsSelectedExt(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectedExtProperty);
        }

        public static void SetIsSelectedExt(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectedExtProperty, value);
        }

        public static readonly DependencyProperty IsSelectedExtProperty =
          DependencyProperty.RegisterAttached("IsSelectedExt", typeof(bool), typeof(ConnectionBehavior),
          new PropertyMetadata(false, OnIsSelectedExtChanged));

        private static void OnIsSelectedExtChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDiagramConnection connection = d as RadDiagramConnection;
            if (connection != null)
            {
                object val = e.NewValue;
                // Only a change to true copies the points, and setting false leaves them as they
                // are.
                if (val is bool && (bool)val)
                {
                    SetConnectorPoints(connection, connection.ConnectionPoints);
                }
            }
        }
        #endregion
    }
}
