/*
 * Six directory-listing types reuse DirectoryInfoDef's directoryContent list and differ only in
 * their type. Each constructor sets the list to a new empty one, so a freshly created instance has
 * an empty list, not null. If deserialized JSON lacks directoryContent, the list stays empty.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class FileEnableToolReleases : DirectoryInfoDef
    {
        public FileEnableToolReleases()
        {
            this.directoryContent = new List<string>();
        }
    }

    class FileSdkBuildFolder : DirectoryInfoDef
    {
        public FileSdkBuildFolder()
        {
            this.directoryContent = new List<string>();
        }
    }

    class FileSdkReleases : DirectoryInfoDef
    {
        public FileSdkReleases()
        {
            this.directoryContent = new List<string>();
        }
    }

    class FileSdkErrorReportLogs : DirectoryInfoDef
    {
        public FileSdkErrorReportLogs()
        {
            this.directoryContent = new List<string>();
        }
    }

    class FileSoftwareReleases : DirectoryInfoDef
    {
        public FileSoftwareReleases()
        {
            this.directoryContent = new List<string>();
        }
    }

    class FileUploads : DirectoryInfoDef
    {
        public FileUploads()
        {
            this.directoryContent = new List<string>();
        }
    }
}
