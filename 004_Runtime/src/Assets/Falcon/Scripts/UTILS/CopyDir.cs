/*
 * Recursively copies a directory tree into another location and overwrites any files of the same
 * name that are already there. Copy checks that the source exists and runs the recursive CopyAll
 * inside an exception handler that logs the error and returns false. Main runs a single copy
 * between two fixed paths.
 */
using System;
using System.IO;
using UnityEngine;
using Torbebex.Falcon.RUNTIME;


namespace Torbebex.Falcon.RUNTIME
{
    public class CopyDir
    {
        /// <summary>
        /// Returns true after a full copy and also when the source directory does not exist, in
        /// which case nothing is created. Returns false only when an exception was thrown, and
        /// files copied before the failure stay in the target.
        /// </summary>
        static public bool Copy(string sourceDirectory, string targetDirectory)
        {
            try { 
                if (Directory.Exists(sourceDirectory))
                {
		            DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
		            DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);

		            CopyAll(diSource, diTarget);
	            }
            } catch ( System.Exception e )
            {
                Debug.LogError("Copy error: "+e.ToString());
                return false;
            }
            return true;
        }

        static private void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            // Creates the target before any file copy so the copies below have somewhere to land.
            // CreateDirectory does nothing if the directory already exists.
            Directory.CreateDirectory(target.FullName);

            // Copier les fichiers
            foreach (FileInfo fi in source.GetFiles())
            {
                // Overwrite is true, so a target file with the same name is replaced instead of
                // raising an exception.
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            // Copier les dossiers
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the matching child folder under target, and the
                // recursive call fills it depth-first.
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        static public void Main()
        {
            string sourceDirectory = @"c:\sourceDirectory";
            string targetDirectory = @"c:\targetDirectory";

            Copy(sourceDirectory, targetDirectory);
        }
    }
}
