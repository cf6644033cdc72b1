/*
 * Checks that MultipartForm writes the whole multipart body to the file given by setFilename. The
 * content type is set first, then two fields, then the body file. The expected body holds the
 * fields in the order they were set, then a file part with the upload's name, content type and
 * contents. Each part opens with the same boundary, and the body ends with that boundary plus two
 * dashes.
 */
using System.IO;
using MediaPortal.GUI.TVGemist;
using Xunit;

namespace TVGemist.Tests
{
    public class MultipartFormTests
    {
        [Fact]
        public void WritesFieldsFileAndBoundariesToTheBody()
        {
            string upload = Path.GetTempFileName();
            string body = Path.GetTempFileName();
            File.WriteAllText(upload, "inhoud");
            MultipartForm form = new MultipartForm("http://www.uitzendinggemist.nl/upload.php");
            form.FileContentType = "text/plain";
            form.setField("naam", "Zembla");
            form.setField("omroep", "VARA");
            // The body goes to a second temp file, so the test can read back exactly what sendFile
            // wrote there.
            form.setFilename(body);

            form.sendFile(upload);

            // The file part carries only the upload's bare file name, not its temp directory,
            // which is why Path.GetFileName appears in the expectation.
            const string boundary = "-----------------------------4089736519495";
            Assert.Equal(boundary + "\r\nContent-Disposition: form-data; name=\"naam\"\r\n\r\nZembla\r\n"
                + boundary + "\r\nContent-Disposition: form-data; name=\"omroep\"\r\n\r\nVARA\r\n"
                + boundary + "\r\nContent-Disposition: form-data; name=\"sendfile\"; filename=\"" + Path.GetFileName(upload) + "\"\r\nContent-type: text/plain\r\n\r\n"
                + "inhoud\r\n" + boundary + "--", File.ReadAllText(body));
        }
    }
}
