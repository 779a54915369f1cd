/*
 * A Label that removes itself from its parent Panel after a delay. A background thread does the
 * waiting, and the dispatcher does the UI work.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace py.Models
{
    public class Toast : Label
    {
        public Toast() : base()
        {

        }
        //延时时间关闭Toast模式
        public void SetTimeClose(TimeSpan time)
        {
            // Being a background thread, the sleeper does not keep the process alive at exit.
            new Thread(() => {
                //睡眠线程
                Thread.Sleep(time);
                // The removal is marshalled back to the UI thread. If there is no parent, or the
                // parent is not a Panel, the toast stays where it is.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    //判断父对象是否为容器对象
                    if (this.Parent is Panel)
                    {
                        //容器对象调用元素集合调用移除自己的方法
                        (this.Parent as Panel).Children.Remove(this);
                    }
                }), new object[0]);
            }) { IsBackground = true }.Start();
        }
    }
}
