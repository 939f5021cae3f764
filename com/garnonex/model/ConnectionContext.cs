/*
 * Keeps a sorted set of string connection parameters in an XML file under a root folder, and gives
 * out the data and file subfolders of that root through the StorageDirectoryProvider methods. The
 * root comes from the CTT2_ConnectionContext_Folder app setting when checkPath is true, and from
 * PATH otherwise. load creates the subfolders, then either reads the file or writes a placeholder
 * one. save serializes the whole instance with an XStream that aliases the type name. Callers
 * should run load before relying on the folders or on getConnectionParms.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.IO;

using Xstream.Core;

using com.garnonex.service.Event.stubs;
using System.Collections;
using com.garnonex.util;
using com.garnonex.storage.service;
using System.Xml.Serialization;

namespace com.garnonex.model
{
    public class ConnectionContext : StorageDirectoryProvider 
    {
        /// <summary>
        /// Null until load or setConnectionParms assigns it.
        /// </summary>
        private SortedList<string, string> connectionParms;
        private bool checkPath=true;
        private string PATH = "./";

        /// <summary>
        /// The parameterless form turns path checking off, overriding the field's true default, so
        /// the root comes from PATH.
        /// </summary>
        public ConnectionContext() : base()
        {
            checkPath = false;
        }

        /// <summary>
        /// With true, the root comes from the app setting and PATH is ignored.
        /// </summary>
        public ConnectionContext(bool checkPath)
            : base()
        {
            this.checkPath = checkPath;
        }

        /// <summary>
        /// Stores the path as given, with no checks, and always returns true. It has no effect on
        /// the root while checkPath is true.
        /// </summary>
        public bool setConnectionContextPath(string path) 
        {
            PATH  = path;
            return true;
        }

        /// <summary>
        /// Re-read on every call, so a changed setting or PATH shows up in the next path built. A
        /// trailing backslash is added when missing: "C:\ctx" becomes "C:\ctx\", and the default
        /// "./" becomes "./\".
        /// </summary>
        private string getRootFolder()
        {
            string rootFolder = PATH;

            if (checkPath)
            {
                if (ConfigurationManager.AppSettings["CTT2_ConnectionContext_Folder"] == null)
                {
                    throw new ConnectorException("Can\'t location the ConnectionContext Folder.\n\nPlease configure [CTT2_ConnectionContext_Folder] in AppSetting to point a folder and make sure system have read/write permission with the folder.");
                }
                rootFolder = ConfigurationManager.AppSettings["CTT2_ConnectionContext_Folder"];
            }

            if (!rootFolder.EndsWith("\\"))
            {
                rootFolder += "\\";
            }
            return rootFolder;
        }

        public void load()
        {
            string rootFolder = getRootFolder();
            string xmlFileName = "connectionContext.xml";

            // Any failure, including a missing root folder, reaches the caller as a ConnectorException.
            try
            {
                // The root itself is never created; only the data, files, source and target
                // folders beneath it are.
                if (Directory.Exists(rootFolder))
                {
                    if (!Directory.Exists(rootFolder + "data\\"))
                    {
                        Directory.CreateDirectory(rootFolder + "data\\");
                    }
                    if (!Directory.Exists(rootFolder + "files\\"))
                    {
                        Directory.CreateDirectory(rootFolder + "files\\");
                    }
                    if (!Directory.Exists(rootFolder + "files\\source\\"))
                    {
                        Directory.CreateDirectory(rootFolder + "files\\source\\");
                    }
                    if (!Directory.Exists(rootFolder + "files\\target\\"))
                    {
                        Directory.CreateDirectory(rootFolder + "files\\target\\");
                    }

                    if (File.Exists(rootFolder + xmlFileName))
                    {
                        StreamReader sr = new StreamReader(rootFolder + xmlFileName);
                        String xmlString = sr.ReadToEnd();
                        sr.Close();

                        // Only the parameters are taken from the deserialized object; this
                        // instance keeps its own checkPath and PATH.
                        ConnectionContext objectStreamed = (ConnectionContext)this.getXStream().FromXml(xmlString);
                        this.connectionParms = objectStreamed.connectionParms;
                    }
                    else
                    {
                        // With no file yet, writes a fresh instance holding one placeholder pair.
                        // That instance is built with checkPath false and its PATH set to this
                        // instance's root folder, so it saves where later loads look.
                        ConnectionContext objectToSave2 = new ConnectionContext();
                        objectToSave2.setConnectionContextPath(rootFolder);
                        SortedList<String, String> np = new SortedList<String, String>();
                        np.Add("mock-key1", "mock-value1");
                        objectToSave2.setConnectionParms(np);
                        objectToSave2.save();
                        this.connectionParms = objectToSave2.connectionParms;
                    }
                }
                else
                {
                    throw new ConnectorException("Can\'t find the ConnectionContext Folder: " + rootFolder);
                } 
            }
            catch (Exception e) when (!(e is ConnectorException))
            {
                throw new ConnectorException("Can\'t load the ConnectionContext from " + rootFolder + xmlFileName + ": " + e.Message);
            }
        }

        public void save()
        {
            string rootFolder = getRootFolder();
            string xmlFileName = "connectionContext.xml";

            // Serializes this whole instance, not just the parameters, under the
            // "ConnectionContext" alias so that load can read it back into this type.
            string xml = this.getXStream().ToXml(this);

            FileUtil.WriteStringToFile(rootFolder + xmlFileName, xml);
        }

        /// <summary>
        /// A new serializer is built on each call, and the alias gives the XML element the same
        /// name in save and load.
        /// </summary>
        private XStream getXStream()
        {
            XStream xStream = new XStream();
            xStream.Alias("ConnectionContext", typeof(ConnectionContext));
            return xStream;
        }

        /// <summary>
        /// These methods only build paths and create nothing; load is what makes the folders exist.
        /// </summary>
        public string getSourceDirectory()
        {
            return getRootFolder() + "files\\source\\";
        }

        public string getTargetDirectory()
        {
            return getRootFolder() + "files\\target\\";
        }

        public string getXmlDataDirectory() 
        {
            return getRootFolder() + "data\\";
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by a caller alter this instance's
        /// parameters and are written by the next save.
        /// </summary>
        public SortedList<String, String> getConnectionParms() {
            return connectionParms;
        }

        public void setConnectionParms(SortedList<String, String> connectionParms) {
            this.connectionParms = connectionParms;
        }
    }
}
