/*
 * Keeps one object of type T in step with an XML file on disk. The constructor creates a default T
 * and calls Init, which loads the file if it exists or writes the defaults to create it.
 * LoadSettingsFile and SaveSettingsFile go through XmlSerializer, so T must be XML-serializable.
 * OpenConfigFile hands the file to the operating system shell.
 */
using Torbebex.Falcon.RUNTIME;
using System;
using System.IO;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

namespace Torbebex.Falcon.RUNTIME
{
public class ConfigFile<T>  where T : class
{
    /// <summary>
    /// Public so that callers read and edit values directly. Edits reach the file only when
    /// SaveSettingsFile is called.
    /// </summary>
    public T                mData;
    private string          mPathFile; 

    public ConfigFile(string pathFile)
    {
        mPathFile = pathFile;
        // Activator.CreateInstance needs T to have a public parameterless constructor. These
        // default values are what gets written when no file exists yet.
        mData = Activator.CreateInstance<T>();

        Init();
    }

    public void Init()
    {
        if (mData == null) return;
        if (System.IO.File.Exists(mPathFile))
        {
            LoadSettingsFile();
        }
        else
        {
            SaveSettingsFile();
        }
    }

    public void OpenConfigFile()
    {
        if (!System.IO.File.Exists(mPathFile)) return;
        // UseShellExecute opens the file with the program the system associates with its
        // extension.
        new System.Diagnostics.Process
        {
            StartInfo = new System.Diagnostics.ProcessStartInfo(mPathFile)
            {
                Arguments = "",
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal,
                UseShellExecute = true,
                RedirectStandardOutput = false,
                RedirectStandardError = false
            }
        }.Start();
    }

    public void LoadSettingsFile()
    {
        try
        {
            if (System.IO.File.Exists(mPathFile))
            {
                System.IO.TextReader r = new System.IO.StreamReader(mPathFile);
                System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(T));
                // A successful load replaces mData with a new instance, so references to the old
                // object held elsewhere no longer track the settings.
                mData = (T)x.Deserialize(r);
                r.Close();
            Debug.Log("CONFIG FILE load " + mPathFile);
            }
            else
            {
                Debug.Log("CONFIG FILE load : Not exist: " + mPathFile + "\nA file has been created.");
                SaveSettingsFile();
            }
        }
        catch
        {
            // Any read or parse failure tries to rewrite the file from the current mData. Because
            // mData is assigned only after Deserialize succeeds, that is still the defaults or the
            // last data that loaded.
            SaveSettingsFile();
        }
    }



    public void SaveSettingsFile()
    {
        if (mData == null) return;
        try
        {

            // Creates the containing folder when it is missing so that the StreamWriter below can
            // open the file.
            string directory = System.IO.Path.GetDirectoryName(mPathFile);
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            System.IO.TextWriter w = new System.IO.StreamWriter(mPathFile);
            System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(T));
            x.Serialize(w, mData);
            w.Close();
            // The save is logged only when running in the editor.
            if (Application.isEditor)
            {
                Debug.Log("CONFIG FILE Save " + mPathFile); 
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }
}
}
