using System;
using System.Windows.Input;

/// <summary>
/// Adorner事件
/// </summary>
namespace SolriTor.Operation
{
    /// <summary>
    /// adorner的事件
    /// </summary>
    public static class AdornerMouseAction
    {
        /// <summary>
        /// Static field rather than an event, so any code can replace or clear every subscriber;
        /// handlers stay alive until they are removed.
        /// </summary>
        public static EventHandler<MouseButtonEventArgs> AdornerMouseLeftButtonDown;


        /// <summary>
        /// 通知层鼠标左键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void NotifyAdornerMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => AdornerMouseLeftButtonDown?.Invoke(sender, e);

    }
}
