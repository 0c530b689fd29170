using System;
using System.Collections;
using Veldaren.Net;

namespace Veldaren.Net.HttpEx
{
    /// <summary>
    /// 任务完成时的事件参数
    /// </summary>
    public sealed class DownloadCompleteEventArg : EventArgs
    {
        /// <summary>
        /// 资源
        /// </summary>
        public ResourceInfo resInfo;
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool succeed = false;
        /// <summary>
        /// 真实的地址
        /// </summary>
        public Veldaren.Net.HttpEx.HttpDownloadResourceTask realTask = null;
        /// <summary>
        /// 重定向成功后的任务
        /// </summary>
        public HttpDownloadResourceTask currentTask = null;
        /// <summary>
        /// 重定向后跳转到的EntryKey链
        /// </summary>
        public System.Collections.ArrayList tracePath = null;
        /// <summary>
        /// 数据
        /// </summary>
        public string data = string.Empty;
        /// <summary>
        /// 错误信息
        /// </summary>
        public ErrorInfo errorInfo = null;
    }

}
