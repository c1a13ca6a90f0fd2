/*
 * Persists app state as XML files in the per-application isolated store, one file per StorageType
 * key, with the key's member name as the file name. WriteIsolatedStorage picks an XmlSerializer by
 * key. Each Get* reader deserializes a fixed type from the file named by the key it is given. The
 * readers turn any failure, including a file that was never written, into null. For a round trip,
 * the type written for a key must match the type the reader for that key expects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using WFCoreLib.DataModels.Workflow;

namespace WFCoreLib.HelpersandExtensions
{
    public static class IsolatedStorage
    {
        /// <summary>
        /// Each member's name is used verbatim as a file name. Renaming a member means its existing
        /// file is no longer found. FacebookProfile is fixed at 10 while the others run 0 to 7, but
        /// only the names affect the stored files.
        /// </summary>
        public enum StorageType
        {
            UserCredentials,
            BackgroundAgentUserCredentials,
            UserProfile,
            InboxItems,
            InboxTileItems,
            DocumentHeaders,
            SearchCache,
            BaseUrl,
            FacebookProfile = 10
        }

        /// <summary>
        /// ObjectToStore must be an instance of the type chosen for Key, or Serialize throws. For
        /// example, UserProfile expects a brivoNorUser, which GetUserProfileFromStorage later reads
        /// back as brivoNorUser.
        /// </summary>
        public static void WriteIsolatedStorage(object ObjectToStore, StorageType Key)
        {
            using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var stream = isoFile.CreateFile(Key.ToString()))
                {
                    // Keys with no case below, such as FacebookProfile, keep this string
                    // serializer, so the object passed for them must be a string.
                    var ser = new XmlSerializer(typeof(String));
                    switch (Key)
                    {
                        case StorageType.UserCredentials:
                            ser = new XmlSerializer(typeof(brivoNorUserCredentials));
                            break;
                        case StorageType.BackgroundAgentUserCredentials:
                            ser = new XmlSerializer(typeof(brivoNorUserCredentials));
                            break;
                        case StorageType.UserProfile:
                            ser = new XmlSerializer(typeof(brivoNorUser));
                            break;
                        // The collection keys are written as ObservableCollection, or as a List
                        // for SearchCache. The getters read InboxItems, InboxTileItems and
                        // DocumentHeaders back as a List of the same item type.
                        case StorageType.InboxItems:
                            ser = new XmlSerializer(typeof(ObservableCollection<brivoNorInboxItem>));
                            break;
                        case StorageType.InboxTileItems:
                            ser = new XmlSerializer(typeof(ObservableCollection<dmInboxTileInfo>));
                            break;
                        case StorageType.DocumentHeaders:
                            ser = new XmlSerializer(typeof(ObservableCollection<brivoNorDocumentHeader>));
                            break;
                        case StorageType.SearchCache:
                            ser = new XmlSerializer(typeof(List<brivoNorOfflineDataCache>));
                            break;
                        case StorageType.BaseUrl:
                            ser = new XmlSerializer(typeof(dmWFURLSetting));
                            break;
                    }
                    // Nothing in this method catches exceptions, so a failed serialization or file
                    // error reaches the caller.
                    ser.Serialize(stream, ObjectToStore);
                }
            }
        }




        /// <summary>
        /// Ensures a BaseUrl file exists, writing a dmWFURLSetting with an empty BaseUrl when none
        /// is found, so GetBaseUrl has something to read. It returns true whether the file already
        /// existed or was just created. It returns false only if opening the store, checking the
        /// file or writing throws.
        /// </summary>
        public static bool VerifyUrl(StorageType Key)
        {
            try
            {
                var isoFile = IsolatedStorageFile.GetUserStoreForApplication();
                if (isoFile.FileExists(StorageType.BaseUrl.ToString()))
                    return true;
                else
                {
                    WriteIsolatedStorage(new dmWFURLSetting { BaseUrl = "" }, StorageType.BaseUrl);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The file named by Key is deserialized as dmWFURLSetting, so only the BaseUrl key, which
        /// is written with that type, reads back successfully.
        /// </summary>
        public static dmWFURLSetting GetBaseUrl(StorageType Key)
        {
            try
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The inner catch handles a missing or malformed file, and the outer one
                    // handles a failure to get the store; both yield null.
                    try
                    {
                        using (var stream = isoFile.OpenFile(Key.ToString(), FileMode.Open, FileAccess.ReadWrite))
                        {
                            var ser = new XmlSerializer(typeof(dmWFURLSetting));
                            return (dmWFURLSetting)ser.Deserialize(stream);
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A missing file, malformed XML and a store error all return null, so callers must
        /// null-check and cannot tell these cases apart.
        /// </summary>
        public static brivoNorUserCredentials GetUserCredentialsFromStorage(StorageType Key)
        {
            try
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = isoFile.OpenFile(Key.ToString(), FileMode.Open))
                    {
                        var ser = new XmlSerializer(typeof(brivoNorUserCredentials));
                        return (brivoNorUserCredentials)ser.Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Performs the same read as GetUserCredentialsFromStorage; the Key passed in selects which
        /// credentials file is opened.
        /// </summary>
        public static brivoNorUserCredentials GetBackgroundAgentUserCredentialsFromStorage(StorageType Key)
        {
            try
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = isoFile.OpenFile(Key.ToString(), FileMode.Open))
                    {
                        var ser = new XmlSerializer(typeof(brivoNorUserCredentials));
                        return (brivoNorUserCredentials)ser.Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }



        /// <summary>
        /// Reads the brivoNorUser that WriteIsolatedStorage stores under UserProfile, returning
        /// null on any failure.
        /// </summary>
        public static brivoNorUser GetUserProfileFromStorage(StorageType Key)
        {
            try
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = isoFile.OpenFile(Key.ToString(), FileMode.Open))
                    {
                        var ser = new XmlSerializer(typeof(brivoNorUser));
                        return (brivoNorUser)ser.Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the InboxItems file, written as an ObservableCollection, into a List; null when
        /// the file is absent or unreadable.
        /// </summary>
        public static List<brivoNorInboxItem> GetInboxItemsFromStorage(StorageType Key)
        {
            try
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = isoFile.OpenFile(Key.ToString(), FileMode.Open))
                    {
                        var ser = new XmlSerializer(typeof(List<brivoNorInboxItem>));
                        return (List<brivoNorInboxItem>)ser.Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the InboxTileItems file into a List of dmInboxTileInfo, returning null on any
        /// failure.
        /// </summary>
        public static List<dmInboxTileInfo> GetInboxTileInfosFromStorage(StorageType Key)
        {
            try
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = isoFile.OpenFile(Key.ToString(), FileMode.Open))
                    {
                        var ser = new XmlSerializer(typeof(List<dmInboxTileInfo>));
                        return (List<dmInboxTileInfo>)ser.Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the DocumentHeaders file into a List of brivoNorDocumentHeader, returning null on
        /// any failure.
        /// </summary>
        public static List<brivoNorDocumentHeader> GetDocumentHeadersFromStorage(StorageType Key)
        {
            try
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = isoFile.OpenFile(Key.ToString(), FileMode.Open))
                    {
                        var ser = new XmlSerializer(typeof(List<brivoNorDocumentHeader>));
                        return (List<brivoNorDocumentHeader>)ser.Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This reads as List of brivoNorOfflineDataCache, the type WriteIsolatedStorage uses for
        /// SearchCache. A missing or unreadable file surfaces as null.
        /// </summary>
        public static List<brivoNorOfflineDataCache> GetSearchCache(StorageType Key)
        {
            try
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Open throws when no cache has been written yet, and the catch below
                    // turns that into null.
                    using (var stream = isoFile.OpenFile(Key.ToString(), FileMode.Open))
                    {
                        var ser = new XmlSerializer(typeof(List<brivoNorOfflineDataCache>));
                        return (List<brivoNorOfflineDataCache>)ser.Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
