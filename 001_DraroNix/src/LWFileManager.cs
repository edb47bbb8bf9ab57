/*
 * Keeps one shared StorageDevice and ContentManager in static fields so any part of the game can
 * reach them. Init clears both. OpenStorageContainer uses the device to open a named container and
 * blocks until it is ready.
 */
using System;


using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;


namespace DraroNix
{
    public static class LWFileManager
    {

        static private StorageDevice m_storageDevice;
        static public StorageDevice StorageDevice
        {
            set { m_storageDevice = value; }
            get { return m_storageDevice; }
        }

        static private ContentManager m_contentManager;
        static public ContentManager ContentManager 
        {
            set { m_contentManager = value; }
            get { return m_contentManager; }
        }

        static public void Init()
        {
            m_storageDevice = null;
            m_contentManager = null;
        }

        /// <summary>
        /// Returns null when no device is set or the device is disconnected, so callers must check
        /// the result before using it.
        /// </summary>
        static public StorageContainer OpenStorageContainer(string strContainerNameIn)
        {
            StorageContainer pStorageContainer = null;

            if (m_storageDevice != null && m_storageDevice.IsConnected)
            {     
                IAsyncResult result = m_storageDevice.BeginOpenContainer(strContainerNameIn, null, null);
                // Blocks the calling thread until the asynchronous open finishes, which turns the
                // Begin/End pair into a synchronous call.
                result.AsyncWaitHandle.WaitOne();

                pStorageContainer = m_storageDevice.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();
            }

            return pStorageContainer;
        }
  
    } // LWFileManager
} // DraroNix
