/*
 * Relays a POST body to an external HTTP endpoint and hands that endpoint's reply back to the
 * caller. Page_Load reads the raw body, rejects an empty one, URL-decodes and logs it, then passes
 * it to GetZonosResult. That method posts it as JSON with URL and headers from appSettings, copies
 * the upstream status code and writes the upstream body or an error array. WriteInfoLog appends
 * each message to a per-day text file and swallows its own failures.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;

namespace ZonosApp
{
    public partial class _Default : System.Web.UI.Page
    {
        /// <summary>
        /// Resolved once, from the request that first touches this type; every later log write
        /// reuses this path.
        /// </summary>
        private static string PhysicalApplicationPath = HttpContext.Current.Server.MapPath(HttpContext.Current.Request.ApplicationPath);
        protected void Page_Load(object sender, EventArgs e)
        {
            string responseContent = null;

            Stream receiveStream = null;
            string read = null;

            int ZonosRequestLength = 0;
            int bytesReaded = 0;

            receiveStream = Request.InputStream; //Retrieves Post Data from Zonos.
            ZonosRequestLength = (int)receiveStream.Length;

            // Only the bytes that the single Read call returns are decoded as UTF-8.
            Byte[] bytes = new Byte[ZonosRequestLength + 1];
            bytesReaded = receiveStream.Read(bytes, 0, ZonosRequestLength);
            read = System.Text.Encoding.UTF8.GetString(bytes, 0, bytesReaded);

            // An empty body gets a JSON error text, while Response.StatusCode is left unchanged.
            if (ZonosRequestLength == 0)
            {
                responseContent = "{\"code\":400,\"message\":\"Unable to process JSON\"}";
                WriteInfoLog(responseContent);
                Response.Write(responseContent);
                return;
            }

            // Percent escapes and plus signs are decoded before forwarding, so %7B becomes { and +
            // becomes a space.
            responseContent = Server.UrlDecode(read);
            WriteInfoLog(responseContent);
            GetZonosResult(responseContent);

        }

        /// <summary>
        /// Makes a POST call to the ZONOS HOOK and writes the output string to the response.
        /// </summary>
        /// <param name="zonosrequest">POST data</param>
        public void GetZonosResult(string zonosrequest)
        {
            /* Prepre the return object */
            string responseContent = string.Empty ;
                  
            try
            {
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Accept.Clear();
                // Both settings are process-wide and apply to later outgoing connections, not just
                // this request.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                /* Build POST Message */
                using var message = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(ConfigurationManager.AppSettings["zonosurl"].ToString()),
                    Headers = {
                      { HttpRequestHeader.Accept.ToString(), "application/json" },
                      { ConfigurationManager.AppSettings["zonosversionname"].ToString(), ConfigurationManager.AppSettings["zonosversionvalue"].ToString() },
                      { ConfigurationManager.AppSettings["servicetokenname"].ToString(), ConfigurationManager.AppSettings["servicetokenvalue"].ToString() }
                    },
                    Content = new StringContent( 
                          zonosrequest
                         ,Encoding.UTF8
                         ,"application/json"
                    ),
                };
                      

                // Blocking on Result wraps send failures in AggregateException, which the first
                // catch handles.
                using var output = httpClient.SendAsync(message).Result;
                responseContent = output.Content.ReadAsStringAsync().Result;
                // The caller sees the upstream status code, so a 404 there becomes a 404 here.
                Response.StatusCode = (int)output.StatusCode;
                WriteInfoLog(responseContent);                        
            }
               
          
            catch (AggregateException aggException)
            {
                // Each inner exception is logged, but responseContent is overwritten each time, so
                // the last message is returned.
                foreach (Exception exception in aggException.InnerExceptions)
                {

                    WriteInfoLog(Convert.ToString(exception));
                    // Passing true makes the encoder add the quotes, so a message He said "no"
                    // yields [{"Error":"He said \"no\""}].
                    responseContent = "[{\"Error\":" + HttpUtility.JavaScriptStringEncode(exception.Message, true) + "}]";
                    Response.StatusCode = (int)HttpStatusCode.BadGateway;

                }
            }
            catch (Exception exception)
            {

                // A missing appSettings key lands here, since ToString on its null value throws;
                // only the message is logged.
                WriteInfoLog(exception.Message);
                responseContent = "[{\"Error\":" + HttpUtility.JavaScriptStringEncode(exception.Message, true) + "}]";
                Response.StatusCode = (int)HttpStatusCode.BadGateway;
            }
            // Writes the upstream body after success or the error array after a failure.
            Response.Write(responseContent);
        }


        /// <summary>
        /// Method to write the log information 
        /// </summary>
        /// <param name="message"></param>
        public static void WriteInfoLog(string message)
        {
            // Logs go under ExceptionLogs in the application root, created on first use.
            string filepth = PhysicalApplicationPath + "/ExceptionLogs"; //Text File Path
            try
            {
                if (!Directory.Exists(filepth))
                {
                    Directory.CreateDirectory(filepth);
                }
                if (Directory.Exists(filepth))
                {

                    // Names follow the current culture: day 05 in March gives a folder Mar plus
                    // the four-digit year, holding InfoLog_05Mar.txt.
                    string day = string.Format("{0:dd}", DateTime.Now);
                    string monthshort = string.Format("{0:MMM}", DateTime.Now);
                    string year = string.Format("{0:yyyy}", DateTime.Now);
                    string MonthYear = monthshort + year;
                    string Folderpath = filepth + "\\" + MonthYear;
                    if (!Directory.Exists(Folderpath))
                    {
                        Directory.CreateDirectory(Folderpath);
                    }
                    string filename = Folderpath + "\\InfoLog_" + day + monthshort + ".txt";
                    // Opened in append mode, so all messages of one day collect in one file.
                    using (StreamWriter writer = new StreamWriter(filename, true))
                    {
                        writer.WriteLine("On " + DateTime.Now.ToString() + ",");
                        writer.WriteLine("Message: " + message);
                        writer.WriteLine("-------------------------------------------------------------------------------");

                    }
                }
                else
                {
                    // Any failure in this block, this throw included, is swallowed by the empty
                    // catch, so logging never interrupts a request.
                    throw new DirectoryNotFoundException("Exception log folder not found in the specified path");
                }
            }
            catch
            {
            }
        }
    }
}
