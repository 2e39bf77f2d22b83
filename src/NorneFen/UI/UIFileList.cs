/*
 * Browses one directory on disk and shows its contents in the grid. `RefreshFiles` reads the
 * directory named by `path`. It fills `directoryList` with the parent, if there is one, followed
 * by the subdirectories, and fills `fileList` with the files. It then sizes the grid to hold every
 * entry and rebuilds it. Setting `path` always triggers a refresh, and `Start` does the first one.
 * Clicking a directory item navigates by setting `path`. Clicking a file item moves the selection
 * flag and raises `onSelectFile`.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace NorneFen.UI
{
    public class UIFileList : UIGrid
    {
        public UILabel labelPath;

        public List<string> searchPatterns = new List<string>();
        public int listColumns = 1;
        public List<DirectoryInfo> directoryList = new List<DirectoryInfo>();
        public List<FileInfo> fileList = new List<FileInfo>();
        public EventDelegates1<FileInfo> onSelectFile = new EventDelegates1<FileInfo>();

        private string mPath = "/";
        private DirectoryInfo mCurrentDirectory;
        protected UIFileItem mSelectedFile;

        /// <summary>
        /// The setter refreshes even when the new value equals the old one, so assigning the same
        /// path reloads the listing.
        /// </summary>
        public string path { get { return mPath; } set { mPath = value; RefreshFiles(); } }
        public DirectoryInfo currentDirectory { get { return mCurrentDirectory; } }
        public UIFileItem selectedFile { get { return mSelectedFile; } }

        protected override UIGridItemData NewGridItemData()
        {
            return new UIFileItemData();
        }

        protected override void Start()
        {
            base.Start();
            RefreshFiles();
            UpdateBounds(false);
        }

        public void RefreshFiles()
        {
            // An invalid path falls back to the process working directory and overwrites `mPath`.
            // If that also fails, the method returns and leaves the lists and grid from the
            // previous refresh.
            mCurrentDirectory = new DirectoryInfo(path);
            if (!mCurrentDirectory.Exists)
            {
                Debug.LogError("UIDlgFile.RefreshFiles() error : not valid path '" + path + "' !!!");
                mPath = Directory.GetCurrentDirectory();
                mCurrentDirectory = new DirectoryInfo(path);
                if (!mCurrentDirectory.Exists)
                {
                    Debug.LogError("UIDlgFile.RefreshFiles() error : can't set current directory '" + path + "' !!!");
                    return;
                }
            }

            if (labelPath)
            {
                labelPath.text = mCurrentDirectory.FullName.Replace("\\", "/");
            }

            directoryList.Clear();
            fileList.Clear();

            // The parent goes first, so the leading directory entry navigates upward. A root
            // directory has no parent and gets no such entry.
            if (mCurrentDirectory.Parent != null)
            {
                directoryList.Add(mCurrentDirectory.Parent);
            }
            DirectoryInfo[] directoryInfoArray = mCurrentDirectory.GetDirectories();
            foreach (DirectoryInfo directoryInfo in directoryInfoArray)
            {
                directoryList.Add(directoryInfo);
            }

            // With no patterns, every file is listed in the order `GetFiles` returns. With
            // patterns, each pattern's matches are appended and then sorted by name. A file that
            // matches two patterns, such as "*.txt" and "a*" for a.txt, is listed twice.
            if (searchPatterns.Count == 0)
            {
                fileList = new List<FileInfo>(mCurrentDirectory.GetFiles());
            }
            else
            {
                foreach (string searchPattern in searchPatterns)
                {
                    fileList.AddRange(mCurrentDirectory.GetFiles(searchPattern));
                }
                fileList.Sort(CompareFileInfo);
            }

            // The old items are discarded by the rebuild, so no selection survives a refresh.
            mSelectedFile = null;

            ClearList();
            columns = listColumns;
            // Directories and files share one grid. For example, 1 parent, 4 subdirectories and 6
            // files make 11 entries; with 3 columns that gives ceil(11/3) = 4 rows.
            rows = Mathf.CeilToInt((directoryList.Count + fileList.Count) / (float)listColumns);
            InitList();
        }

        private int CompareFileInfo(FileInfo a, FileInfo b)
        {
            // Orders files by name using the default culture-sensitive string comparison.
            return string.Compare(a.Name, b.Name);
        }

        /// <summary>
        /// The previous item is deselected first. Listeners run after `selectedFile` already points
        /// to the new item but before its `isSelected` flag is set.
        /// </summary>
        public virtual void OnClickFile(UIFileItem item)
        {
            if (mSelectedFile)
            {
                mSelectedFile.isSelected = false;
            }

            mSelectedFile = item;

            if (onSelectFile != null)
            {
                onSelectFile.Invoke(item.fileInfo);
            }

            if (mSelectedFile)
            {
                mSelectedFile.isSelected = true;
            }
        }

        /// <summary>
        /// Navigation goes through the `path` setter, so it reloads the listing and clears the
        /// selection.
        /// </summary>
        public virtual void OnClickDirectory(UIFileItem item)
        {
            path = item.directoryInfo.FullName;
        }
    }
}
