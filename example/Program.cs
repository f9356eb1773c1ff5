using System;
using System.IO;
using System.Text.RegularExpressions;
using RestApi;
using UserDataManagement;

namespace Example
{
    /// <summary>
    /// Does what a calling tool (the Enable Tool) does at start: versions, device id, licence session,
    /// a software description file up and down, a mail and the connection check.
    /// Arguments: a file named like ...V1.2.xml, mail addresses separated by ',' or ';'.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Console.WriteLine("RestApi V" + RestApi.Version.VersionString + ", UserDataManagement V" + UserDataManagement.Version.VersionString);
            Console.WriteLine("Unique device id: " + UserData.GetUniqueDeviceId());

            var tempFolder = Path.Combine(Path.GetTempPath(), "EnableToolExample_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempFolder);
            var licensed = UserData.Data.InitModule(1.0, 1.0, UserData.SoftwareType.EnableTool,
                Path.Combine(tempFolder, "Session_Setup.xml"), out var response);
            Console.WriteLine("Licensed session: " + licensed + " (" + response + ")");

            var fileName = Path.GetFileName(args[0]);
            var version = Regex.Match(fileName, @"V([^V]+)\.xml$").Groups[1].Value;
            var uploaded = RestHelperFunc.UploadSoftwareDescriptionFile(args[0], "");
            var downloaded = RestHelperFunc.DownloadSoftwareDescriptionFile(version, tempFolder);
            // DownloadFileList joins the folder and the file name with a Windows separator
            var downloadedSize = downloaded ? new FileInfo(tempFolder + @"\" + fileName).Length : 0;
            Console.WriteLine("Software description file V" + version + ": uploaded " + uploaded + ", downloaded " + downloaded + " (" + downloadedSize + " bytes)");

            Console.WriteLine("Mail sent: " + RestHelperFunc.SendMail(args[1], "Enable Tool example", "Hello", "This mail was sent by the example.", "Regards"));
            Console.WriteLine("REST API connection: " + RestHelperFunc.CheckRestApiConnection());
        }
    }
}
