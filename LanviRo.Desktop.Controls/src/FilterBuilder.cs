/*
 * Collects file type entries, each with a Guid, a title and a list of extensions, and turns them
 * into a file dialog filter string of title and pattern pairs separated by '|'. Entries with the
 * same Guid merge into the first one added, which gains any extensions it lacks. MakeFilter lists
 * entries in the order their Guids were first added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;

namespace LanviRo.Desktop.Controls
{
    public class FilterBuilder
    {
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "It's a stupid rule an is inappropriate here.")]
        public class Info
        {
            public Info(Guid value, string title, string[] extensions)
            {
                mGuid = value;
                mTitle = title;
                // Only the extension part of each name is kept, via Path.GetExtension, so
                // "report.txt" and ".txt" both store ".txt"; AddExtension stores its argument
                // unchanged.
                SetExtensions(extensions);
            }

            public Info(Guid value, string title, string extension)
            {
                mGuid = value;
                mTitle = title;
                SetExtensions(new[] {extension});
            }

            readonly Guid mGuid;
            public Guid Guid { get { return mGuid; } }

            readonly string mTitle;
            public string Title { get { return mTitle; } }

            readonly List<string> mExtensions = new List<string>();
            public System.Collections.ObjectModel.ReadOnlyCollection<string> Extensions
            {
                // Wraps the live list rather than copying it, so merges made later show through a
                // collection that was already handed out.
                get { return new System.Collections.ObjectModel.ReadOnlyCollection<string>(mExtensions); }
            }

            public bool ContainsExtension(string extension)
            {
                return mExtensions.Exists(extistingExt => extistingExt.Equals(extension, StringComparison.CurrentCultureIgnoreCase));
            }

            public void AddExtension(string extension)
            {
                mExtensions.Add(extension);
            }

            void SetExtensions(IEnumerable<string> extensions)
            {
                foreach (var fileName in extensions)
                    mExtensions.Add(Path.GetExtension(fileName));
            }
        }

        readonly List<Info> mInfos = new List<Info>();

        public void Add(Info info)
        {
            AppendFilter(info);
        }

        public void Add(Info[] infos)
        {
            foreach (var info in infos)
                AppendFilter(info);
        }

        void AppendFilter(Info newInfo)
        {
            var existingIndex = mInfos.FindIndex(info => newInfo.Guid.Equals(info.Guid));
            if (existingIndex == -1)
            {
                // The Info itself is stored, not a copy, so merging later entries adds extensions
                // to the caller's object.
                mInfos.Add(newInfo);
            }
            else
            {
                var existing = mInfos[existingIndex];
                // Where is lazy, so each test sees extensions added earlier in this loop, and a
                // duplicate within newInfo is added once. The newcomer's title is ignored.
                foreach (var ext in newInfo.Extensions.Where(ext => !existing.ContainsExtension(ext)))
                    existing.AddExtension(ext);
            }
        }

        public string MakeFilter()
        {
            var sb = new StringBuilder();

            foreach (var info in mInfos)
            {
                // For title Text with .txt and .log this builds "Text files
                // (*.txt,*.log)|*.txt;*.log". The Length cuts drop the trailing comma and
                // semicolon, and the last cut drops the final '|'.
                var filter = new StringBuilder(info.Title + " files (");
                var extensions = new StringBuilder("|");
                foreach (var ext in info.Extensions)
                {
                    filter.Append("*");
                    filter.Append(ext);
                    filter.Append(",");

                    extensions.Append("*");
                    extensions.Append(ext);
                    extensions.Append(";");
                }
                filter.Length = filter.Length - 1;

                sb.Append(filter);
                sb.Append(")");

                extensions.Length = extensions.Length - 1;

                sb.Append(extensions);
                sb.Append("|");
            }

            sb.Length = sb.Length - 1;
            return sb.ToString();
        }
    }
}
