using Growing.AuthorwareCore.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// API访问帮助类
    /// </summary>
    public class APIHelper
    {
        #region Config

        private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
        private static readonly int DefaultTimeout = 10000;
        private static readonly Encoding DefaultEncoding = System.Text.Encoding.UTF8;

        #endregion

        #region 安全通信相关

        /// <summary>
        /// 扩展密码算法特征代码
        /// </summary>
        private static readonly string SECRETKEY = "<SECRET_KEY>";

        /// <summary>
        /// 内容分发平台分配的ID
        /// </summary>
        public static string AppID = "<APP_ID>";

        /// <summary>
        /// 远程服务器与本地服务器的时间差
        /// </summary>
		private static long TimeOffTicks = 0;

        /// <summary>
        /// 令牌
        /// </summary>
        public static string JwtToken = string.Empty;

        #endregion

        /// <summary>
        /// 设置远程服务器与本地服务器的时间差
        /// </summary>
        public static void SetTimeOffTicks()
        {

            //检索远程服务器的时间
            var parameters = new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("appId", AppID);
            var result = APIHelper.Get(ConfigBase.SoftAPIWebSite, APIMethod.GetServerTime, parameters, false);
            if (result != null)
            {
                var ts = JsonHelper.ToObject<List<string>>(result.ToString());
                var serverTime = Convert.ToDateTime(ts[0]);
                _ = ts[1];
                TimeOffTicks = serverTime.Ticks - DateTime.UtcNow.Ticks;
            }

        }

        #region 从缓存文件中读取API访问返回的JSON数据

        /// <summary>
        /// 从缓存文件中读取API访问返回的JSON数据
        /// </summary>
        /// <param name="apiWebSite">API网站服务器</param>
        /// <param name="apiMethod">API方法路径</param>
        /// <param name="parameters">参数集合</param>
        /// <returns>返回的JSON数据</returns>
        public static string GetCache(string apiWebSite, string apiMethod, Dictionary<string, string> parameters = null)
        {
            try
            {
                var args = DictionaryToString(parameters);
                var cacheFileName = string.Format(@"{0}\{1}", MD5EncryptHelper.GetMD5HashFromStr(apiMethod),
                    MD5EncryptHelper.GetMD5HashFromStr(args));
                if (DataCache.ExsitsCacheData(ConfigBase.CacheRootDirectory, cacheFileName))
                {
                    return DataCache.ReadCacheData(ConfigBase.CacheRootDirectory, cacheFileName);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return string.Empty;
            }
        }

        #endregion

        #region API访问方法

        /// <summary>
        /// 访问API
        /// </summary>
        /// <param name="apiWebSite">API网站服务器</param>
        /// <param name="apiMethod">API方法路径</param>
        /// <param name="parameters">参数集合</param>
        /// <returns>返回的Http响应模型</returns>
        public static object Get(string apiWebSite, string apiMethod, Dictionary<string, string> parameters = null)
        {
            try
            {
                var url = apiWebSite + apiMethod;
                var args = DictionaryToString(parameters);
                if (!string.IsNullOrEmpty(args))
                {
                    url = string.Format("{0}?{1}", url, args);
                }
                var response = CreateGetHttpResponse(url, true);
                if (response != null && response.ResponseStatus == (int)HttpResponseStatus.Success)
                {
                    return response.Data;
                }
                else
                {
                    if (response != null && !string.IsNullOrWhiteSpace(response.ErrorMessage))
                        LogHelper.Error(new Exception(string.Format("访问API：{0}，错误信息：{1}", url, response.ErrorMessage)));
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 访问API
        /// </summary>
        /// <param name="apiWebSite">API网站服务器</param>
        /// <param name="apiMethod">API方法路径</param>
        /// <param name="parameters">参数集合</param>
        /// <param name="isCache">是否缓存网络数据</param>
        /// <param name="isJWT">是否发送令牌(auth)</param>
        /// <returns>返回的Http响应模型</returns>
        public static object Get(string apiWebSite, string apiMethod, Dictionary<string, string> parameters, bool isCache, bool isJWT = false)
        {
            try
            {
                var url = string.Format("{0}{1}", apiWebSite, apiMethod);
                var args = DictionaryToString(parameters);
                if (!string.IsNullOrEmpty(args))
                {
                    url = string.Format("{0}?{1}", url, args);
                }
                var requestUrl = url;
                var response = CreateGetHttpResponse(requestUrl, isJWT);
                if (isCache)  //本地静态文件保存访问请求的数据
                {
                    var cacheFileName = string.Format(@"{0}\{1}", MD5EncryptHelper.GetMD5HashFromStr(apiMethod),
                        MD5EncryptHelper.GetMD5HashFromStr(args));
                    if (response != null && response.Data != null)
                        DataCache.SaveCacheData(ConfigBase.CacheRootDirectory, cacheFileName, response.Data.ToString());
                }
                if (response != null && response.ResponseStatus == (int)HttpResponseStatus.Success)
                {
                    return response.Data;
                }
                else
                {
                    if (response != null && !string.IsNullOrWhiteSpace(response.ErrorMessage))
                        LogHelper.Error(new Exception(string.Format("访问API：{0}，错误信息：{1}", requestUrl, response.ErrorMessage)));
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 访问API
        /// </summary>
        /// <param name="apiWebSite">API网站服务器</param>
        /// <param name="apiMethod">API方法路径</param>
        /// <param name="jsonData">访问API的JSON数据</param>
        /// <param name="parameters">参数集合</param>
        /// <param name="deleteCaches">需要删除的缓存数组</param>
        /// <returns>返回的Http响应模型</returns>
        public static object PostWithSign(string apiWebSite, string apiMethod, string jsonData, Dictionary<string, string> parameters = null, string[] deleteCaches = null)
        {
            try
            {
                string url = apiWebSite + GetSignUrl(apiMethod, parameters);
                var response = CreatePostHttpResponse(url, jsonData, false);

                if (response != null && response.ResponseStatus == (int)HttpResponseStatus.Success)
                {
                    if (deleteCaches != null)
                    {
                        //删除运营缓存
                        foreach (var item in deleteCaches)
                        {
                            var fileName = MD5EncryptHelper.GetMD5HashFromStr(item);
                            DataCache.DeleteCacheDir(ConfigBase.CacheRootDirectory, fileName);
                        }
                    }
                    return response.Data;
                }
                else
                {
                    if (response != null && !string.IsNullOrWhiteSpace(response.ErrorMessage))
                        LogHelper.Error(new Exception(string.Format("访问API：{0}，错误信息：{1}", url, response.ErrorMessage)));

                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 访问API
        /// </summary>
        /// <param name="apiWebSite">API网站服务器</param>
        /// <param name="apiMethod">API方法路径</param>
        /// <param name="jsonData">访问API的JSON数据</param>
        /// <param name="parameters">参数集合</param>
        /// <param name="deleteCaches">需要删除的缓存数组</param>
        /// <returns>返回的Http响应模型</returns>
        public static object Post(string apiWebSite, string apiMethod, string jsonData, Dictionary<string, string> parameters = null, string[] deleteCaches = null)
        {
            try
            {
                var url = apiWebSite + apiMethod;
                var args = DictionaryToString(parameters);
                if (!string.IsNullOrEmpty(args))
                {
                    url = string.Format("{0}?{1}", url, args);
                }
                var response = CreatePostHttpResponse(url, jsonData, true);

                if (response != null && response.ResponseStatus == (int)HttpResponseStatus.Success)
                {
                    if (deleteCaches != null)
                    {
                        //删除运营缓存
                        foreach (var item in deleteCaches)
                        {
                            var fileName = MD5EncryptHelper.GetMD5HashFromStr(item);
                            DataCache.DeleteCacheDir(ConfigBase.CacheRootDirectory, fileName);
                        }
                    }
                    return response.Data;
                }
                else
                {
                    if (response != null && !string.IsNullOrWhiteSpace(response.ErrorMessage))
                        LogHelper.Error(new Exception(string.Format("访问API：{0}，错误信息：{1}", url, response.ErrorMessage)));

                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 访问API
        /// </summary>
        /// <param name="apiWebSite">API网站服务器</param>
        /// <param name="apiMethod">API方法路径</param>
        /// <param name="chunk"></param>
        /// <param name="parameters"></param>
        /// <param name="saveName">文件名 (object, so that Post(url, method, null, parameters, null) binds to the JSON Post)</param>
        /// <returns></returns>
        public static object Post(string apiWebSite, string apiMethod, byte[] chunk, Dictionary<string, string> parameters, object saveName)
        {
            try
            {
                var url = apiWebSite + apiMethod;
                var args = DictionaryToString(parameters);
                if (!string.IsNullOrEmpty(args))
                {
                    url = string.Format("{0}?{1}", url, args);
                }
                var response = CreatePostHttpResponse(url, chunk, Convert.ToString(saveName), true);

                if (response != null && response.ResponseStatus == (int)HttpResponseStatus.Success)
                {
                    return response.Data;
                }
                else
                {
                    if (response != null && !string.IsNullOrWhiteSpace(response.ErrorMessage))
                        LogHelper.Error(new Exception(string.Format("访问API：{0}，错误信息：{1}", url, response.ErrorMessage)));

                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 带令牌(auth: JwtToken)访问API (GET)
        /// </summary>
        /// <param name="apiWebSite">API网站服务器</param>
        /// <param name="apiMethod">API方法路径</param>
        /// <param name="parameters">参数集合</param>
        /// <returns>返回的Data; null on an error status or a failed call</returns>
        public static object GetWithJWT(string apiWebSite, string apiMethod, Dictionary<string, string> parameters = null)
        {
            return Get(apiWebSite, apiMethod, parameters);
        }

        /// <summary>
        /// 带令牌(auth: JwtToken)访问API (POST JSON)
        /// </summary>
        /// <param name="apiWebSite">API网站服务器</param>
        /// <param name="apiMethod">API方法路径</param>
        /// <param name="jsonData">访问API的JSON数据</param>
        /// <param name="parameters">参数集合</param>
        /// <returns>返回的Data; null on an error status or a failed call</returns>
        public static object PostWithJWT(string apiWebSite, string apiMethod, string jsonData, Dictionary<string, string> parameters = null)
        {
            return Post(apiWebSite, apiMethod, jsonData, parameters);
        }

        /// <summary>
        /// 加入签名
        /// </summary>
        /// <param name="url">接口链接</param>
        /// <param name="parameters">url参数</param>
        /// <returns></returns>
        private static string GetSignUrl(string url, Dictionary<string, string> parameters)
        {
            url = url + "/{0}/{1}/{2}";
            var args = DictionaryToString(parameters);
            if (!string.IsNullOrEmpty(args))
            {
                url = string.Format("{0}?{1}", url, args);
            }

            //时间差值
            long ticks = DateTime.UtcNow.Ticks + TimeOffTicks;
            string kString = string.Format(url, AppID, string.Empty, ticks).Replace("/", string.Empty).Replace("\\", string.Empty).Replace(" ", string.Empty).ToLower();
            string key = MD5EncryptHelper.Encry(SECRETKEY.ToLower() + kString).ToLower();
            return string.Format(url, AppID, key, ticks);
        }

        /// <summary>
        /// 建立GET请求
        /// </summary>
        /// <param name="url">访问方法URL路径</param>
        /// <param name="isJWT">是否安全验证</param>
        /// <returns>返回的Http响应模型</returns>
        private static HttpResponseModel CreateGetHttpResponse(string url, bool isJWT = false)
        {
            HttpWebResponse response = null;
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    throw new ArgumentNullException("url");
                }
                var request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "GET";
                request.UserAgent = DefaultUserAgent;
                request.Timeout = DefaultTimeout;
                if (isJWT) request.Headers.Add("auth", JwtToken);
                response = request.GetResponse() as HttpWebResponse;
                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return HttpWebResponseToString(response);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            if (response != null)
            {
                response.Close();
            }
            return null;
        }

        /// <summary>
        /// Post Json数据
        /// </summary>
        /// <param name="url">访问API的URL</param>
        /// <param name="postJsonData">Post的JSON数据</param>
        /// <param name="isJWT">是否安全验证</param>
        /// <returns>HttpWebResponse类对象</returns>
        private static HttpResponseModel CreatePostHttpResponse(string url, string postJsonData, bool isJWT = false)
        {
            HttpWebResponse response = null;
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    throw new ArgumentNullException("url");
                }
                var request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/json";
                request.UserAgent = DefaultUserAgent;
                request.Timeout = DefaultTimeout;
                if (isJWT) request.Headers.Add("auth", JwtToken);
                if (!string.IsNullOrWhiteSpace(postJsonData))
                {
                    byte[] data = DefaultEncoding.GetBytes(postJsonData);
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                        stream.Close();
                    }
                }
                else
                {
                    request.ContentLength = 0;
                }
                response = request.GetResponse() as HttpWebResponse;
                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return HttpWebResponseToString(response);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            if (response != null)
            {
                response.Close();
            }
            return null;
        }

        /// <summary>
        /// Post 文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="chunk"></param>
        /// <returns></returns>
        public static HttpResponseModel CreatePostHttpResponse(string url, byte[] chunk, string saveName, bool isJWT = false)
        {
            HttpWebResponse response = null;
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    throw new ArgumentNullException("url");
                }
                //需要POST的数据
                string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                byte[] formItemBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

                //组织POST表头及相关数据
                StringBuilder sb = new StringBuilder();
                sb.Append("--");
                sb.Append(boundary);
                sb.Append("\r\n");
                sb.Append("Content-Disposition: form-data; name=\"");
                sb.Append("file");
                sb.Append("\"; filename=\"");
                sb.Append(saveName);
                sb.Append("\"");
                sb.Append("\r\n");
                sb.Append("Content-Type: ");
                sb.Append("application/octet-stream");
                sb.Append("\r\n");
                sb.Append("\r\n");
                string strPostHeader = sb.ToString();
                byte[] postHeaderBytes = Encoding.UTF8.GetBytes(strPostHeader);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.Proxy = null;
                request.AllowWriteStreamBuffering = false;
                request.Timeout = DefaultTimeout;
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                if (isJWT) request.Headers.Add("auth", JwtToken);

                Stream memStream = new System.IO.MemoryStream(chunk);
                BinaryReader binaryReader = new System.IO.BinaryReader(memStream);

                //post 内容长度问题 长度不一致会导致自动重新发送
                // request计算出的长度比实际的小，后面其它上传的代码在上传多个文件的时候容易造成异常，导致http请求执行完后自动重发一次
                long contentLength = memStream.Length + postHeaderBytes.Length + formItemBytes.Length;
                request.ContentLength = contentLength;

                //每次上传4k
                int readSize = 4096;
                byte[] bytes = new byte[readSize];
                int contentRead = binaryReader.Read(bytes, 0, readSize);

                System.IO.Stream rs = request.GetRequestStream();
                rs.Write(postHeaderBytes, 0, postHeaderBytes.Length);

                //分块上传文件内容
                while (contentRead > 0)
                {
                    rs.Write(bytes, 0, contentRead);
                    contentRead = binaryReader.Read(bytes, 0, readSize);
                }
                rs.Write(formItemBytes, 0, formItemBytes.Length);
                rs.Close();
                memStream.Close();
                binaryReader.Close();

                //发送请求并获取相应回应数据
                response = request.GetResponse() as HttpWebResponse;

                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return HttpWebResponseToString(response);
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            if (response != null)
            {
                response.Close();
            }

            return null;
        }

        /// <summary>
        /// HttpWebResponse转换为字符串
        /// </summary>
        /// <param name="response">Http响应</param>
        /// <returns>返回的Http响应模型</returns>
        private static HttpResponseModel HttpWebResponseToString(HttpWebResponse response)
        {

            var sb = new StringBuilder();

            try
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.GetEncoding("utf-8")))
                    {
                        var qBuffer = new Char[256];
                        var qCount = sr.Read(qBuffer, 0, 256);
                        while (qCount > 0)
                        {
                            String qData = new String(qBuffer, 0, qCount);
                            sb.Append(qData);
                            qCount = sr.Read(qBuffer, 0, 256);
                        }
                        sr.Close();
                    }
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            response.Close();

            return JsonHelper.ToObject<HttpResponseModel>(sb.ToString()) as HttpResponseModel;

        }

        /// <summary>
        /// 字典类型转换为字符串
        /// </summary>
        /// <param name="dic">字典</param>
        /// <returns>返回的字符串</returns>
        private static string DictionaryToString(Dictionary<string, string> dic)
        {
            var sb = new StringBuilder();
            if (dic != null && dic.Count > 0)
            {
                var i = 0;
                foreach (var key in dic.Keys)
                {
                    if (i > 0)
                    {
                        sb.AppendFormat("&{0}={1}", key, HttpUtility.UrlEncode(dic[key]));
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", key, HttpUtility.UrlEncode(dic[key]));
                    }
                    i++;
                }
            }
            return sb.ToString();
        }

        #endregion
    }
}
