using System;

namespace SolriTor.Operation
{
    /// <summary>
    /// 控件操作事件
    /// </summary>
    public static class DControlAction 
    {
        /// <summary>
        /// 创建控件事件
        /// </summary>
        public static EventHandler<DControlEventArgs> CreateDControlEvent;

        /// <summary>
        /// 删除控件事件
        /// </summary>
        public static EventHandler<DControlEventArgs> RemoveDControlEvent;

        /// <summary>
        /// 拷贝
        /// </summary>
        public static EventHandler<DControlEventArgs> CopyDControlEvent;

        /// <summary>
        /// 选中控件事件
        /// </summary>
        public static EventHandler<EventArgs> SelectDControlEvent;


        /// <summary>
        /// 控件XY变化事件
        /// </summary>
        public static EventHandler<DControlPositionChangedEventArgs> DControlPositionChangedEvent;

        /// <summary>
        /// 通知控件被创建
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void NotifyDControlCreated(object sender, DControlEventArgs e) => CreateDControlEvent?.Invoke(sender, e);

        /// <summary>
        /// 通知控件被移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void NotifyDControlRemoved(object sender, DControlEventArgs e) => RemoveDControlEvent?.Invoke(sender, e);

        /// <summary>
        /// 通知控件被拷贝
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void NotifyDControlCopy(object sender, DControlEventArgs e) => CopyDControlEvent?.Invoke(sender, e);

        /// <summary>
        /// 通知控件被选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void NotifyDControlSelected(object sender, EventArgs e) => SelectDControlEvent?.Invoke(sender, e);


        /// <summary>
        /// 通知控件位置改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void NotifyDControlPositionChanged(object sender, DControlPositionChangedEventArgs e) => DControlPositionChangedEvent?.Invoke(sender, e);


    }

}
