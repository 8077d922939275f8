/*
 * Gathers diagnostic data into a temporary zip, mails it to a fixed support mailbox, then deletes
 * the zip, and separately clears per-device sync files. SendTroubleshootingPackage first calls
 * CreateTroubleshootingPackage, which fills the archive from the error log, FormatUserInfo,
 * AddSystemInformation and AddDeviceInformation. SendFileToSupport then attaches the finished zip.
 * The includeSensitiveData flag decides whether machine details and sync files are added, and it
 * is passed on to each device's own diagnostics. ResetSyncInfo is static and reaches the devices
 * through DtModel.Instance instead of the instance's model field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Xml.Serialization;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceAdapters;
using Solbenex.Components.SystemInformation;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    public class Diagnostics
    {
        /// <summary>
        /// Supplies the connected devices that AddDeviceInformation walks; ResetSyncInfo does not
        /// use it.
        /// </summary>
        private readonly DtModel model;

        public Diagnostics(DtModel model)
        {
            this.model = model;
        }

        const string lanviro_support_email = "support@vendor.example";
        const string lanviro_support_smtp = "mail.vendor.example";
        const int lanviro_support_port = 6669;

        /// <summary>
        /// The package is fully built and its zip closed before the send starts. The finally block
        /// removes the temporary file whether the send succeeds or throws, and any send exception
        /// still reaches the caller.
        /// </summary>
        public void SendTroubleshootingPackage(string userEmailAddress, string message, bool includeSensitiveData)
        {
            string filePath = CreateTroubleshootingPackage(includeSensitiveData, userEmailAddress, message);

            try
            {
                // InvariantCulture keeps the subject format the same regardless of the user's
                // regional settings.
                string subject = string.Format(CultureInfo.InvariantCulture, "Windows Diagnostics Package (v{0})", CommonFunctions.LanviRoVersion);
                SendFileToSupport(userEmailAddress, subject, message, filePath);
            }
            finally
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
        }

        /// <summary>
        /// Public, so it can send any existing file, not only packages built here. The file must
        /// still exist when Attachment is constructed.
        /// </summary>
        public void SendFileToSupport(string userEmailAddress, string subject, string message, string filePath)
        {
            // MailMessage rejects a null or empty sender address, so a fixed placeholder sender
            // stands in when the user gave none.
            if(string.IsNullOrEmpty(userEmailAddress))
            {
                userEmailAddress = "notprovided@vendor.example";
            }

            // Disposing the MailMessage also disposes its attachments. That releases the handle on
            // filePath, which lets SendTroubleshootingPackage delete the file afterwards.
            using (MailMessage mailMessage = new MailMessage(userEmailAddress, lanviro_support_email, subject, message))
            {
                mailMessage.Attachments.Add(new Attachment(filePath));

                SmtpClient client = new SmtpClient(lanviro_support_smtp, lanviro_support_port);
                // SmtpClient.Timeout is in milliseconds and applies to the synchronous Send below.
                client.Timeout = 30000; // 30 seconds
                client.Send(mailMessage);
            }
        }

        private string CreateTroubleshootingPackage(bool includeSensitiveData, string userEmailAddress, string message)
        {
            // GetTempFileName creates an empty file and returns a unique name. Only that name,
            // with its extension changed to .zip, is used as the archive path.
            string filePath = Path.ChangeExtension(Path.GetTempFileName(), ".zip");

            // The path is returned only after this using block has disposed the ZipFile, so
            // callers get a finished archive.
            using (ZipFile zipFile = new ZipFile(filePath))
            {
                zipFile.TryAddFile(ErrorLog.LogFilePath);

                string userInfoText = FormatUserInfo(userEmailAddress, message);
                // FormatUserInfo returns an empty string when both the address and the message are
                // empty; UserInfo.txt is then left out.
                if (!string.IsNullOrEmpty(userInfoText))
                {
                    zipFile.TryAddItem(userInfoText, "UserInfo.txt");
                }

                if (includeSensitiveData)
                {
                    AddSystemInformation(zipFile);
                }

                // Device entries are always added. The flag only changes what each device
                // contributes and whether the sync files on disk are included.
                AddDeviceInformation(zipFile, includeSensitiveData);
            }

            return filePath;
        }

        /// <summary>
        /// Writes an indented text report: operating system with a nested .NET list, then
        /// processors, then video controllers. Each entry is followed by a blank line, and the
        /// current UI culture name comes last.
        /// </summary>
        private static void AddSystemInformation(ZipFile zipFile)
        {
            CommonFunctions.Try(() =>
            {
                IComputerSystem system = Factory.CreateComputerSystem();
                StringBuilder output = new StringBuilder();

                IOperatingSystem os = system.OperatingSytem;
                output.AppendLine("<Operating System>");
                output.AppendLine("\tName: " + os.Name);
                output.AppendLine("\tVersion: " + os.Version);
                output.AppendLine();
                output.AppendLine("\t<.NET>");
                foreach (ISoftware framework in os.DotNetFrameworks)
                {
                    output.AppendLine("\t\tName: " + framework.Name);
                    output.AppendLine("\t\tVersion: " + framework.Version);
                    output.AppendLine();
                }
                output.AppendLine();

                output.AppendLine("<Processors>");
                foreach (IProcessor processor in system.Processors)
                {
                    output.AppendLine("\tName: " + processor.Name);
                    output.AppendLine("\tSpeed: " + processor.MaxClockSpeed);
                    output.AppendLine();
                }
                output.AppendLine();

                output.AppendLine("<Video Controllers>");
                foreach (IVideoController controller in system.VideoControllers)
                {
                    output.AppendLine("\tName: " + controller.Name);
                    output.AppendLine("\tHRes: " + controller.HorizontalResolution);
                    output.AppendLine("\tVRes: " + controller.VerticalResolution);
                    output.AppendLine();
                }
                output.AppendLine("Current UI Culture: " + CultureInfo.CurrentUICulture);

                // Unlike the other entries, this one uses AddItem, so a failure here is left to
                // the surrounding CommonFunctions.Try call.
                zipFile.AddItem(output.ToString(), "system_info.txt");
            });
        }

        private static string FormatUserInfo(string userEmailAddress, string message)
        {
            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrEmpty(userEmailAddress))
            {
                builder.AppendLine(userEmailAddress);
            }

            if (!string.IsNullOrEmpty(message))
            {
                builder.AppendLine();
                builder.AppendLine(message);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Every entry name for a device starts with its deviceTag, so several devices can share
        /// one archive. A failure is logged, but it ends the remaining devices and the sync-file
        /// step without failing the whole package.
        /// </summary>
        private void AddDeviceInformation(ZipFile zipFile, bool includeSensitiveData)
        {
            try
            {
                foreach (IDevice device in model.DeviceManager.ConnectedDevices)
                {
                    MethodDelegate packageInformation = null;

                    // The tag comes from the device repository's database filename and is used
                    // only as an entry-name prefix, for example tag + "general.txt".
                    string deviceTag = Utilities.GetDatabaseFilename(device.MediaRepository, null);

                    zipFile.TryAddItem(GetGeneralInformation(device), deviceTag + "general.txt");

                    IDeviceInformation info = device.DeviceInformation;

                    if (info != null)
                    {
                        if (info.Adapter != null)
                        {
                            zipFile.TryAddItem(SerializeAdapter(info.Adapter), deviceTag + "adapter.txt");
                        }

                        // The anonymous delegate captures info, zipFile, deviceTag and the flag of
                        // the current device, so CommonFunctions.Try can run the device's own
                        // packaging as a MethodDelegate.
                        if (packageInformation == null)
                        {
                            packageInformation = delegate
                            {
                                info.PackageDiagnostics(zipFile, deviceTag, includeSensitiveData);
                            };
                        }

                        CommonFunctions.Try(packageInformation);
                    }
                }

                // Directory.GetFiles searches only the top level of the app-data folder. Its
                // matches include sync files of any device that left them there, not only devices
                // connected now.
                if (includeSensitiveData)
                {
                    List<string> files = new List<string>();
                    string desktopAppDataPath = CommonFunctions.GetUserDesktopAppDataPath();

                    // These all contain metadata info that was in the databases that we've copied to the
                    // diagnostics package.
                    string[] diagnosticsPatterns = new string[] { 
                            "*.sync_plan.xml",
                            "*.sync.sqlite3",
                            "*.sync_result.xml"
                    };

                    foreach (string pattern in diagnosticsPatterns)
                    {
                        files.AddRange(Directory.GetFiles(desktopAppDataPath, pattern));
                    }

                    foreach (string file in files)
                    {
                        zipFile.TryAddFile(file);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Failed to add device info to diagnostics package.");
            }
        }

        /// <summary>
        /// Plain "Key: value" lines. The USB line appears only when UsbInfo is present and is
        /// written as VID/PID joined by a slash.
        /// </summary>
        private static string GetGeneralInformation(IDevice device)
        {
            StringBuilder output = new StringBuilder();

            output.AppendLine("ID: " + device.Id);
            output.AppendLine("Name: " + device.Name);
            output.AppendLine("Manufacturer: " + device.Manufacturer);
            output.AppendLine("Model: " + device.Model);
            output.AppendLine("Present: " + device.Present);
            output.AppendLine("TotalCapacity: " + device.TotalCapacity);
            output.AppendLine("FreeCapacity: " + device.FreeCapacity);
            output.AppendLine("ReadOnlyMode: " + device.ReadOnlyMode);
            output.AppendLine("Physical Protocol: " + device.Physical);
            output.AppendLine("Application Protocol: " + device.Application);
            output.AppendLine("CanInsertAudio: " + device.CanInsertAudio());
            output.AppendLine("CanInsertVideo: " + device.CanInsertVideo());
            output.AppendLine("CanInsertImages: " + device.CanInsertImages());
            output.AppendLine("RequiresAuthentication: " + device.RequiresAuthentication);
            output.AppendLine("IsAuthenticated: " + device.IsAuthenticated);

            if (device.UsbInfo != null)
            {
                output.AppendLine("USB VID/PID: " + device.UsbInfo.VID + "/" + device.UsbInfo.PID);
            }

            return output.ToString();
        }

        /// <summary>
        /// A StringWriter reports UTF-16 as its encoding, so the XML declaration in this text names
        /// utf-16 even though the text is stored in the zip.
        /// </summary>
        private static string SerializeAdapter(Adapter adapter)
        {
            XmlSerializer s = new XmlSerializer(typeof(Adapter));
            StringWriter output = new StringWriter();
            s.Serialize(output, adapter);
            return output.ToString();
        }

        /// <summary>
        /// Collects each connected device's sync plan, sync result and database paths that exist on
        /// disk, then deletes each one under CommonFunctions.Try. The return value counts devices
        /// visited, not files removed. Example: two devices, only one with files, returns 2.
        /// </summary>
        public static int ResetSyncInfo()
        {
            int totalDevices = 0;

            System.Collections.Generic.List<string> syncInfoFiles = new System.Collections.Generic.List<string>();
            string desktopAppDataPath = CommonFunctions.GetUserDesktopAppDataPath();

            foreach (IDevice device in DtModel.Instance.DeviceManager.ConnectedDevices)
            {
                string syncPlanPath = Synchronizer.GetSyncPlanFilePath(desktopAppDataPath, device.MediaRepository);
                if(File.Exists(syncPlanPath))
                    syncInfoFiles.Add(syncPlanPath);

                string syncResultsPath = Synchronizer.GetSyncResultFilePath(desktopAppDataPath, device.MediaRepository);
                if (File.Exists(syncResultsPath))
                    syncInfoFiles.Add(syncResultsPath);

                string syncDataPath = Synchronizer.GetDatabaseFilePath(desktopAppDataPath, device.MediaRepository);
                if (File.Exists(syncDataPath))
                    syncInfoFiles.Add(syncDataPath);

                ++totalDevices;
            }

            // Deletion runs only after all paths are gathered, so the device enumeration finishes
            // before any file is touched.
            foreach (string file in syncInfoFiles)
            {
                CommonFunctions.Try(delegate
                {
                    File.Delete(file);
                });
            }

            return totalDevices;
        }
    }
}
