// STAND-IN for the management system's web API, which cannot be had here. Accepts
// POST <prefix>api/ManageTask/WcsToManageTaskOver with {"CONTROL_ID":n,...} (CreateMonitor.WcsToManageTaskOver),
// prints the CONTROL_ID and answers in the ApiResponse shape {Status, msg, data, code}.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Hosts
{
    public class ManageApiStandIn
    {
        readonly HttpListener listener = new HttpListener();

        /// <param name="prefix">e.g. http://localhost:58926/</param>
        public ManageApiStandIn(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true) Serve(listener.GetContext());
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        static void Serve(HttpListenerContext ctx)
        {
            object answer;
            if (ctx.Request.HttpMethod == "POST" && ctx.Request.Url.AbsolutePath.TrimEnd('/').EndsWith("/api/ManageTask/WcsToManageTaskOver"))
            {
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    int id = (int)JObject.Parse(body)["CONTROL_ID"];
                    Console.WriteLine("管理系统收到任务完成 CONTROL_ID={0}", id);
                    answer = new { Status = 200, msg = "任务" + id + "完成已接收", data = new { CONTROL_ID = id }, code = "200" };
                }
                catch (Exception ex)
                {
                    ctx.Response.StatusCode = 400;
                    answer = new { Status = 400, msg = ex.Message, data = (object)null, code = "400" };
                }
            }
            else
            {
                ctx.Response.StatusCode = 404;
                answer = new { Status = 404, msg = "没有 " + ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath, data = (object)null, code = "404" };
            }
            byte[] b = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(b, 0, b.Length);
            ctx.Response.Close();
        }
    }
}
