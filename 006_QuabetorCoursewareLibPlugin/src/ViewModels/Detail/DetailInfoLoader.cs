/*
 * Fetches one detail record off the UI thread with the JWT API helper, turns the JSON reply into
 * T, then returns to the window's dispatcher to collapse the progress bar and pass the model to
 * the callback. A null reply or a null deserialization result skips the callback, but the bar is
 * still hidden.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Detail
{
    /// <summary>
    /// 详情窗口（记录、系列）的信息读取
    /// </summary>
    internal static class DetailInfoLoader
    {
        /// <summary>
        /// 后台读取详情；回到窗口线程后隐藏进度条，读到时交给 done
        /// </summary>
        public static void Load<T>(Window window, UIElement progressBar, string apiMethod, Dictionary<string, string> dic, Action<T> done) where T : class
        {
            Task.Factory.StartNew(() =>
            {
                object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, apiMethod, dic);
                T model = result == null ? null : JsonHelper.ToObject<T>(result.ToString());
                window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    progressBar.Visibility = Visibility.Collapsed;
                    // The callback is never handed null, so callers may read the model's members
                    // directly.
                    if (model != null)
                    {
                        done(model);
                    }
                }));
            });
        }
    }
}
