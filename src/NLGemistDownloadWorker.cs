/*
 * Downloads pages through the DownloadWorker base. Each public method sets workUrl and the mode
 * flags, calls startWorker, and after it returns reads the shared result field. _DownloadWorker
 * sends the request and adds the response cookies to one container kept for the life of the
 * worker, so later requests send them. It then either discards the body, scans it for a security
 * code, or reads it whole. Calling setSessionCookies first lets a session cookie reach the later
 * requests.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using MediaPortal.GUI.Library;

namespace MediaPortal.GUI.TVGemist
{

    /// <summary>
    /// Class for downloading XML pages asynchronous
    /// </summary>
    public class NLGemistDownloadWorker : DownloadWorker
    {
        /// <summary>
        /// When false, the response is opened only for its cookies and its body is never read.
        /// </summary>
        private bool readResultData = true;
        private string agent = "Mozilla/5.0 (Windows; U; Windows NT 6.0; en-US; rv:1.9.0.1) Gecko/2008070208 Firefox/3.0.1";
        private string postType = "application/x-www-form-urlencoded";
        private CookieContainer cc = new CookieContainer();
        private bool findSecurityCode;
        /// <summary>
        /// Set for each request and read by readSecurityCode or readResult. It is valid only while
        /// _DownloadWorker runs, before the response is closed.
        /// </summary>
        private Stream recstream;

        /// <summary>
        /// The result field is not reset here, so it keeps whatever the previous call left.
        /// </summary>
        public void setSessionCookies(string url)
        {
            if (NLGemist.debugMode)
            {
                Log.Info("TVGemist: Trying to get session cookies for URL: {0}", url);
            }
            workUrl = url;
            readResultData = false;
            startWorker();
        }

        public string GetNLGemistSecurityCode(string url)
        {
            if (NLGemist.debugMode)
            {
                Log.Info("TVGemist: Trying to get securityCode for URL: {0}", url);
            }
            // Cleared first so that a failed request, or a page without a code, returns an empty
            // string rather than an older value.
            result = String.Empty;
            findSecurityCode = true;
            workUrl = url;
            readResultData = true;
            startWorker();
            return result;
        }

        public override string GetUrl(string url)
        {
            if (NLGemist.debugMode)
            {
                Log.Info("TVGemist: Trying to get following URL: {0}", url);
            }
            result = String.Empty;
            findSecurityCode = false;
            workUrl = url;
            readResultData = true;
            startWorker();
            return result;
        }

        protected override void _DownloadWorker(Object sender, DoWorkEventArgs e)
        {
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(workUrl);
            req.UserAgent = agent;
            req.ContentType = postType;
            req.CookieContainer = cc;

            HttpWebResponse wr = null;
            try
            {
                wr = (HttpWebResponse)req.GetResponse();
                // Response cookies go into the shared container so that every later request from
                // this worker sends them.
                foreach (Cookie cookie in wr.Cookies)
                {
                    cc.Add(cookie);
                }

                recstream = wr.GetResponseStream();
                if (readResultData)
                {
                    if (findSecurityCode)
                    {
                        readSecurityCode();
                    }
                    else
                    {
                        readResult();
                    }
                }
            }
            finally
            {
                // Also when the request or the reading fails: the response is released and the
                // wait in startWorker ends, with result left empty.
                if (wr != null)
                {
                    wr.Close();
                }
                _workerCompleted = true;
            }
        }

        /// <summary>
        /// Reads line by line and stops at the first match, so any later code is ignored. The
        /// pattern takes the text between the single character after "securityCode = " and the
        /// single character before ";". For example, securityCode = 'abc'; gives abc.
        /// </summary>
        public void readSecurityCode()
        {
            string line = null;
            bool found = false;
            StreamReader sr = new StreamReader(recstream);
            while (!sr.EndOfStream && !found)
            {
                line = sr.ReadLine();
                Match m = Regex.Match(line, @"securityCode\s=\s.(?<code>.*?).;", RegexOptions.Singleline);
                found = m.Success;
                if (found)
                {
                    result = m.Groups["code"].Value;
                }
            }
            // Closing the reader also closes the response stream.
            sr.Close();
        }

        /// <summary>
        /// Reads in 8192-byte blocks until Read returns 0.
        /// </summary>
        public void readResult()
        {
            StringBuilder sb = new StringBuilder();
            byte[] buf = new byte[8192];
            int count = 0;

            do
            {
                count = recstream.Read(buf, 0, buf.Length);
                if (count != 0)
                {
                    // ISO-8859-1 maps each byte to exactly one character, so decoding block by
                    // block cannot split a character at a block boundary.
                    sb.Append(Encoding.GetEncoding("iso-8859-1").GetString(buf, 0, count));
                }
            }
            while (count > 0);

            result = sb.ToString();
        }
    }
}
