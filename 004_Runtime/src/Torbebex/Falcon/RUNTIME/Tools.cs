/*
 * Static helpers for tooling: iterating enum values, copying text to the system clipboard, getting
 * or adding a component, opening paths through the OS shell, and creating directories or copying
 * files and folder trees. The file-system methods catch exceptions, log them with Debug.LogError
 * and return false. The process-launching methods let exceptions from Process.Start reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace Torbebex.Falcon.RUNTIME
{
    public class Tools
    {
        public static void ParseEnum<T>(Action<T> cb)
        {
            try
            {
                // Enum.GetValues throws when T is not an enum. That exception, and any thrown by
                // cb, are caught below, so iteration stops at the first failure and nothing
                // propagates.
                foreach (T i in System.Enum.GetValues(typeof(T)))
                {
                    if (cb != null)
                        cb(i);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("ParseEnum: "+e.ToString());
            }
        }
        
        public static void CopyToClipboard(string s)
        {
            // A throwaway IMGUI TextEditor holds the text; selecting all of it and calling Copy
            // puts it on the system clipboard.
            TextEditor te = new TextEditor();
            te.text = s;
            te.SelectAll();
            te.Copy();
        }

        public static T GetOrAddComponent<T>(GameObject go) where T : Component
        {
            // Unity's overloaded equality makes a destroyed GameObject count as null here too, so
            // it also gives null back.
            if (go == null)
                return default(T);

            T component = go.GetComponent<T>();
            if (component == null)
                component = go.AddComponent<T>();
            return component;
        }
        
        public static void OpenFileOnWindows(string path)
        {
            Process p=new Process();
            p.StartInfo.FileName=path;
            p.StartInfo.Arguments="";
            p.StartInfo.WindowStyle=ProcessWindowStyle.Normal;
            // UseShellExecute hands the path to the OS shell, so a document opens in its
            // associated application and a folder opens in the file browser.
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.RedirectStandardOutput = false;
            p.StartInfo.RedirectStandardError = false;
            p.Start();
        }

        public static void OpenFolderOfFile(string file)
        {
            // Path.GetFullPath resolves a relative path against the current working directory.
            // OpenFolderInExplorer then acts only if the result is an existing directory.
            OpenFolderInExplorer(Path.GetFullPath(file));
        }

        public static void OpenFolderInExplorer(string path)
        {
            if (System.IO.Directory.Exists(path) == false)
                return;
            
            Process p=new Process();
            p.StartInfo.FileName=path;
            p.StartInfo.Arguments="";
            p.StartInfo.WindowStyle=ProcessWindowStyle.Normal;
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.RedirectStandardOutput = false;
            p.StartInfo.RedirectStandardError = false;
            p.Start();
        }
        
        public static bool CopyFile(string SourcePath, string DestinationPath, bool overwrite)
        {
            string filename = System.IO.Path.GetFileName(DestinationPath);
            // The directory part is the destination with the file name cut off the end, e.g.
            // "out/a/b.txt" gives "out/a/".
            string pathOnly = DestinationPath.Substring(0, DestinationPath.Length - filename.Length);
			
            try
            {
                if (System.IO.Directory.Exists(pathOnly) == false)
                {
                    System.IO.Directory.CreateDirectory(pathOnly);
                }
                if (System.IO.Directory.Exists(pathOnly) == false)
                {
                    Debug.LogError("Impossible de creer: " + pathOnly);
                    return false;
                }
                
                // A missing source file copies nothing and still returns true. With overwrite
                // false, an existing destination makes File.Copy throw, which returns false.
                if (System.IO.File.Exists(SourcePath))
                {
                    System.IO.File.Copy(SourcePath, DestinationPath, overwrite);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                return false;
            }
            return true;
        }

        public static bool CreateFolderOfGivenFilepath(string path)
        {
            string filename = System.IO.Path.GetFileName(path);
            // Same split as CopyFile: only the directory portion of path is created, and no file
            // is written.
            string pathOnly = path.Substring(0, path.Length - filename.Length);
			
            try
            {
                if (System.IO.Directory.Exists(pathOnly) == false)
                {
                    System.IO.Directory.CreateDirectory(pathOnly);
                }
                if (System.IO.Directory.Exists(pathOnly) == false)
                {
                    Debug.LogError("Impossible de creer: " + pathOnly);
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                return false;
            }
            return true;
        }


        public static bool CreateDirectory(string dir)
        {
            try
            {
                if (System.IO.Directory.Exists(dir) == false)
                {
                    System.IO.Directory.CreateDirectory(dir);
                }

                // Returns the existence check rather than a plain true, so an already existing
                // directory also yields true.
                return System.IO.Directory.Exists(dir);
            }
            catch (Exception e)
            {
                Debug.LogError("CreateDirectory error: "+e.ToString());
                return false;
            }
        }
        
        
        
        /// <summary>
        /// Overwrites existing files! 
        /// Copies all files and subdirectories to the destination.
        /// If the given destination doesn't exist it will be created.
        /// </summary>
        /// <param name="SourcePath">Folder path to copy</param>
        /// <param name="DestinationPath">Copy destination folder path</param>
        /// <param name="exceptExtentionFilters">Skip files whose extension equals one of the strings contained in this array. An empty array means no filter.</param>
        public static bool CopyDirectory(string SourcePath, string DestinationPath, out List<string> dump, params string[] exceptExtentionFilters)
        {
            Debug.Log("CopyDirectory dest path : "+DestinationPath);
            dump = new List<string>();
            // Trailing separators are removed so that Substring(SourcePath.Length + 1) below
            // strips exactly the source prefix and one separator. For example, "C:/a/" becomes
            // "C:/a", and "C:/a/sub/x.png" maps to "sub/x.png" under the destination.
            SourcePath = SourcePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            try
            {
                //Now Create all of the directories
                if (System.IO.Directory.Exists(DestinationPath) == false)
                {
                    System.IO.Directory.CreateDirectory(DestinationPath);
                }

                // Every subdirectory at any depth is recreated first, empty ones included, so each
                // file copy below finds its parent folder.
                string[] directories =
                    System.IO.Directory.GetDirectories(SourcePath, "*", System.IO.SearchOption.AllDirectories);
                foreach (string dirPath in directories)
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DestinationPath,
                        dirPath.Substring(SourcePath.Length + 1)));
                }

                //Copy all the files & Replaces any files with the same name
                string[] allFiles = System.IO.Directory.GetFiles(SourcePath, "*", System.IO.SearchOption.AllDirectories);
                foreach (string filePath in allFiles)
                {
                    bool forget = false;
                    // Path.GetExtension includes the leading dot and the comparison below is exact
                    // and case-sensitive, so a filter must be written like ".meta".
                    string extFile = Path.GetExtension(filePath);
                    foreach (var exceptExtentionFilter in exceptExtentionFilters)
                    {
                        if (exceptExtentionFilter == extFile)
                        {
                            forget = true;
                        }
                    }

                    if (forget == false)
                    {
                        System.IO.File.Copy(filePath,
                            System.IO.Path.Combine(DestinationPath, filePath.Substring(SourcePath.Length + 1)), true);
                        // dump records the source paths of copied files; after an exception it
                        // holds those copied before the failure.
                        dump.Add(filePath);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("CopyDirectory: "+e.ToString());
                return false;
            }
        }
    }
}
