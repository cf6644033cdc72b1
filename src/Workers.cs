/*
 * Provides blocking downloads for the plugin and a multipart/form-data poster. A DownloadWorker
 * subclass's GetUrl stores the url in workUrl and calls startWorker. startWorker runs
 * _DownloadWorker on a BackgroundWorker and pumps the GUI until _workerCompleted is true again;
 * GetUrl then returns the shared result field. DownloadImage saves an image straight to the thumbs
 * folder. MultipartForm collects fields with setField; sendForm or sendFile builds a fresh
 * request, sets its length from the UTF-8 bytes of the parts, writes them, and reads the reply
 * into ResponseText and ResponseCookies.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;

using MediaPortal.Configuration;
using MediaPortal.GUI.Library;

namespace MediaPortal.GUI.TVGemist
{
    public abstract class DownloadWorker
    {
        protected string result = string.Empty;
        protected string workUrl = string.Empty;

        /// <summary>
        /// True means idle. startWorker only starts when it is true and clears it; the background
        /// method's finally block or cancelWorker sets it back.
        /// </summary>
        protected bool _workerCompleted = true;

        public abstract string GetUrl(string url);
        protected abstract void _DownloadWorker(object sender, DoWorkEventArgs e);

        public void cancelWorker()
        {
            // Setting the flag only ends the wait in startWorker; the background download keeps
            // running and can still assign result later.
            _workerCompleted = true;
        }

        public void startWorker()
        {
            // While a download is running, the call returns at once without starting anything, so
            // GetUrl then returns its emptied result.
            if (_workerCompleted == true)
            {
                _workerCompleted = false;

                BackgroundWorker bgw = new BackgroundWorker();
                bgw.DoWork += new DoWorkEventHandler(_DownloadWorker);
                // The url is passed as the argument, but _DownloadWorker reads the workUrl field
                // instead.
                bgw.RunWorkerAsync(workUrl);

                using (new WaitCursor())
                {
                    // GUIWindowManager.Process keeps the interface rendering and handling input
                    // while the caller waits for the flag.
                    while (!_workerCompleted)
                    {
                        GUIWindowManager.Process();
                    }
                }
            }
        }

        /// <summary>
        /// Saves the image as MPTemp- plus its file name in the thumbs folder and returns that
        /// path. On an exception it logs the message and returns an empty string. Images with the
        /// same file name overwrite each other.
        /// </summary>
        public string DownloadImage(string url)
        {
            try
            {
                string thumbsFolder = Config.GetFolder(Config.Dir.Thumbs);
    
                WebClient wc = new WebClient();
                // Takes the part after the last slash, so '.../img/logo.png' becomes
                // MPTemp-logo.png. Without a slash, LastIndexOf gives -1 and the whole url is
                // used.
                string filename = Path.GetFileName(url.Substring(url.LastIndexOf("/") + 1));
                wc.DownloadFile(url, thumbsFolder + "\\MPTemp-" + filename);

                // DownloadFile returns only when the file is written, so this loop normally ends
                // at once.
                while (!File.Exists(thumbsFolder + "\\MPTemp-" + filename))
                {
                    GUIWindowManager.Process();
                }
                return (thumbsFolder + "\\MPTemp-" + filename);
            }
            catch (System.Exception ex)
            {
                Log.Info(ex.Message);
                return string.Empty;
            }
        }
    }
//-------------------------------------------XMLDownloadWorker------------------------------------
    public class XMLDownloadWorker : DownloadWorker
    {
        public override string GetUrl(string url)
        {
            // Reset before each request so a failed or skipped download returns an empty string
            // instead of the previous page.
            result = string.Empty;
            workUrl = url;
            startWorker();
            return result;
        }

        protected override void _DownloadWorker(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Inside the try, so a malformed url also ends the wait in startWorker.
                Uri uri = new Uri(workUrl);
                WebClient client = new WebClient();
                // The response text is decoded as UTF-8 by the reader below.
                client.Encoding = Encoding.GetEncoding("UTF-8");
                client.Headers.Add("user-agent", "Mozilla/5.0 (Windows; U; Windows NT 6.0; en-US; rv:1.9.0.1) Gecko/2008070208 Firefox/3.0.1");
                Stream stream = client.OpenRead(uri);
                // Disposing the reader also closes the network stream.
                using (StreamReader reader = new StreamReader(stream, client.Encoding))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (System.Exception ex)
            {
                Log.Info("TVGemist: Exception during downloading:");
                Log.Info(ex.ToString());
			}
		    finally
		    {
			    // Runs on success and failure alike, so the wait loop in startWorker always ends.
			    _workerCompleted = true;
		    }
        }
    }

//-------------------------------------------MultiPart Form Data uploader-------------------------
    public class MultipartForm
    {
        /// <summary>
        /// Each entry is a two-element string array of name and value, sent in insertion order;
        /// duplicate names become separate parts.
        /// </summary>
        private System.Collections.ArrayList coFormFields;
        protected System.Net.HttpWebRequest coRequest;
        private System.IO.Stream coFileStream;
        /// <summary>
        /// Prefix of every part header; the field name follows in quotes.
        /// </summary>
        private static string CONTENT_DISP = "Content-Disposition: form-data; name=";
        private System.Version coHttpVersion;
        private string coFileContentType;

        public System.Version TransferHttpVersion { get { return coHttpVersion; } set { coHttpVersion = value; } }
        public string FileContentType { get { return coFileContentType; } set { coFileContentType = value; } }

        public MultipartForm(string url)
        {
            URL = url;

            coFormFields = new System.Collections.ArrayList();
            ResponseText = new System.Text.StringBuilder();

            BufferSize = 10240;

            // Setting the boundary also derives ContentBoundary and EndingBoundary through the
            // setter below.
            BeginBoundary = "---------------------------4089736519495";
            TransferHttpVersion = System.Net.HttpVersion.Version11;
        }

        string _BeginBoundary;
        public string BeginBoundary
        {
            get { return _BeginBoundary; }
            set
            {
                _BeginBoundary = value;
                // For a boundary X this gives --X for every part and --X-- for the end; setting it
                // again updates both.
                ContentBoundary = "--" + BeginBoundary;
                EndingBoundary = ContentBoundary + "--";
            }
        }

        string _ContentBoundary;
        protected string ContentBoundary
        {
            get { return _ContentBoundary; }
            set { _ContentBoundary = value; }
        }

        string _EndingBoundary;
        protected string EndingBoundary
        {
            get { return _EndingBoundary; }
            set { _EndingBoundary = value; }
        }

        string _ResponseCookies;
        public string ResponseCookies
        {
            get { return _ResponseCookies; }
            set { _ResponseCookies = value; }
        }

        System.Text.StringBuilder _ResponseText;
        public System.Text.StringBuilder ResponseText
        {
            get { return _ResponseText; }
            set { _ResponseText = value; }
        }

        string _URL;
        public string URL
        {
            get { return _URL; }
            set { _URL = value; }
        }

        int _BufferSize;
        public int BufferSize
        {
            get { return _BufferSize; }
            set { _BufferSize = value; }
        }

        public void setFilename(string path)
        {
            // FileMode.Create creates or overwrites the file at path.
            coFileStream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write);
        }

        public void setField(string key, string str)
        {
            coFormFields.Add(new string[] { key, str });
        }

        /// <summary>
        ///  Returns a stream object for writing out data 
        ///  to the request object.
        /// </summary>
        /// <returns></returns>
        public virtual System.IO.Stream getStream()
        {
            System.IO.Stream req_stream;

            if (coFileStream == null)
            {
                req_stream = coRequest.GetRequestStream();
            }
            else
            {
                req_stream = coFileStream;
            }

            return req_stream;
        }

        /// <summary>
        /// Calls canned method to retrieve response.
        /// Isolated into own method to allow for overrides
        /// to handle custom responses.
        /// </summary>            
        public virtual void getResponse()
        {
            System.IO.Stream stream;

            // Nothing is read when the body went to a file, so ResponseText and ResponseCookies
            // keep their previous values.
            if (coFileStream == null)
            {
                // Get the response and display the text
                System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)coRequest.GetResponse();

                if (resp != null)
                {
                    // Holds the raw Set-Cookie header text of this response.
                    _ResponseCookies = resp.GetResponseHeader("Set-Cookie");
                    stream = resp.GetResponseStream();
                    System.IO.StreamReader sr = new System.IO.StreamReader(stream);

                    ResponseText.Length = 0; // reset to 0 length;
                    String Line;
                    try
                    {
                        // ReadLine drops line breaks, so ResponseText holds all lines joined
                        // without separators.
                        while ((Line = sr.ReadLine()) != null)
                        {
                            ResponseText.Append(Line);
                        }
                    }
                    finally
                    {
                        // The response is closed even if reading fails.
                        resp.Close();
                    }
                }
                else
                {
                    throw (new System.Exception("MultipartForm: Error retrieving server response"));
                }
            }
        }

        /// <summary>
        /// Handles posting a single file to a server.
        /// </summary>
        /// <param name="aFilename">Local filename to post</param>
        public void sendFile(string aFilename)
        {
            // Each send builds a new request and sets coRequest to null at the end, so getStream
            // and getResponse work on the request of the current send.
            coRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(URL);
            coRequest.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.0; nl; rv:1.8.1.5) Gecko/20070713 Firefox/2.0.0.5";
            coRequest.ProtocolVersion = TransferHttpVersion;
            coRequest.Method = "POST";
            coRequest.ContentType = "multipart/form-data; boundary=" + BeginBoundary;
            coRequest.KeepAlive = true;
            // Get formfields, header,  and file length
            string fields = getFormfields();
            // The file part is named sendfile and carries only the file name, not its folder. An
            // unset FileContentType leaves the Content-type value empty.
            string header = getFileheader(aFilename);
            string trailer = getFiletrailer();
            System.IO.FileInfo f = new System.IO.FileInfo(aFilename);

            // Set total length of all parts, in the bytes writeString sends
            coRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(fields + header + trailer) + f.Length;

            // Get request stream
            System.IO.Stream reqStream = getStream();

            try
            {
                // Send fields, header, file and trailing data
                writeString(reqStream, fields);
                writeString(reqStream, header);
                writeFile(reqStream, aFilename);
                writeString(reqStream, trailer);

                // The response is read before the request stream is closed, which happens also
                // when an exception is thrown.
                getResponse();
            }
            finally
            {
                reqStream.Close();
            }
            coRequest = null;
        }

        /// <summary>
        /// Sends name/value data pairs as form data to the server.
        /// </summary>
        public void sendForm()
        {
            coRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(URL);
            coRequest.ProtocolVersion = TransferHttpVersion;
            // With redirects off, a redirect response is returned as is, so ResponseCookies holds
            // the cookies it sets.
            coRequest.AllowAutoRedirect = false;
            coRequest.MaximumAutomaticRedirections = 30;
            coRequest.Method = "POST";
            coRequest.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.0; nl; rv:1.8.1.5) Gecko/20070713 Firefox/2.0.0.5";
            coRequest.ContentType = "multipart/form-data; boundary=" + BeginBoundary;
            coRequest.KeepAlive = true;

            // Get formfields and footer
            string fields = getFormfields();
            // The form ends with the closing boundary and a line break, while the file trailer
            // puts the line break before it.
            string trailer = getTrailer();

            // Set content length, in the bytes writeString sends
            coRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(fields + trailer);

            // Get request stream
            System.IO.Stream reqStream = getStream();

            try
            {
                // Send fields and footer
                writeString(reqStream, fields);
                writeString(reqStream, trailer);

                getResponse();
            }
            finally
            {
                reqStream.Close();
            }
            coRequest = null;
        }

        /// <summary>
        /// Writes a string to the stream
        /// </summary>
        /// <param name="io">Stream</param>
        /// <param name="str">String to write</param>
        public void writeString(System.IO.Stream io, string str)
        {
            // UTF-8 keeps non-ASCII field values and file names; the declared length counts
            // these bytes.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            io.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Returns a string that represents all of the 
        /// form fields collected into the form.
        /// </summary>
        /// <returns>String</returns>
        public string getFormfields()
        {
            string cStr = "";
            System.Collections.IEnumerator e = coFormFields.GetEnumerator();

            while (e.MoveNext())
            {
                string[] item = (string[])e.Current;
                // For field user with value bob, this adds the boundary line, the
                // Content-Disposition line naming user, a blank line, bob and a line break. The
                // trailing line break makes the next boundary start on its own line.
                cStr = cStr +
                        ContentBoundary + "\r\n" +
                        CONTENT_DISP + '"' + item[0] + '"' +
                        "\r\n\r\n" + item[1] + "\r\n";
            }
            return cStr;
        }

        /// <summary>
        /// Returns the file header string
        /// </summary>
        /// <param name="aFilename"></param>
        /// <returns></returns>
        public string getFileheader(string aFilename)
        {
            return ContentBoundary + "\r\n" +
                    CONTENT_DISP + "\"sendfile\"; filename=\"" +
                    System.IO.Path.GetFileName(aFilename) + "\"" +
                    "\r\nContent-type: " + FileContentType +
                    "\r\n\r\n";
        }

        /// <summary>
        /// Returns file trailer string
        /// </summary>
        /// <returns></returns>
        public string getFiletrailer()
        {
            // The leading line break ends the file content before the closing boundary.
            return "\r\n" + EndingBoundary;
        }

        /// <summary>
        /// Retrieves the form trailer
        /// </summary>
        /// <returns></returns>
        public string getTrailer()
        {
            return EndingBoundary + "\r\n";
        }

        /// <summary>
        /// Lets you write the contents of a file to the output
        /// stream. Used to copy file contents to the Internet 
        /// stream.
        /// </summary>
        /// <param name="io">Stream to write out</param>
        /// <param name="aFilename">Name of the file</param>
        public void writeFile(System.IO.Stream io, string aFilename)
        {
            System.IO.FileStream fs =
            new System.IO.FileStream(aFilename,
                System.IO.FileMode.Open,
                System.IO.FileAccess.Read);

            try
            {
                fs.Seek(0, System.IO.SeekOrigin.Begin);

                byte[] buf = new byte[BufferSize];
                int read;
                // Read returns 0 at the end of the file. The last chunk may be shorter than
                // BufferSize, so only the bytes read are written.
                while ((read = fs.Read(buf, 0, BufferSize)) > 0)
                {
                    io.Write(buf, 0, read);
                }
            }
            finally
            {
                fs.Close();
            }
        }    //writeFile
    }    //MultipartForm
}
