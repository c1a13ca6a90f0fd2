/*
 * Describes one attachment on a routed document: where it lives (Attachment, AttachmentLink,
 * FilePath), which process, routing step, state and document it belongs to, its file metadata, and
 * who attached or updated it. Every member is an auto-property, so an assignment just stores the
 * value and raises no PropertyChanged.
 */
using System;
using System.ComponentModel;



namespace WFCoreLib.DataModels.Generic{
  public class brivoNorAttachmentList: INotifyPropertyChanged{

      /// <summary>
      /// Attachment, TransportMsg, ContentType and AdditionalData are typed object, so callers must
      /// check or cast the runtime type before use.
      /// </summary>
      public object Attachment { get; set; }
      public string AttachmentLink { get; set; }

      public int ProcessID { get; set; }
      public int RoutingID { get; set; }
      public string StateID { get; set; }

      public int DocNo { get; set; }
      public int UniqueID { get; set; }
      public string Description { get; set; }
      public string FileName { get; set; }
      public int FileSize { get; set; }
      public string FileType { get; set; }
      public string AttachedDate { get; set; }
      public string AttachedUser { get; set; }
      public object TransportMsg { get; set; }
      public object ContentType { get; set; }
      public bool OverwriteAttachment { get; set; }
      public object AdditionalData { get; set; }

        // Additional Web Object properties
      public string WhoUpdated { get; set; }
      public string WhenUpdated { get; set; }
      public int ObjectState { get; set; }

      public bool IsAttachment { get; set; }

      public string FilePath { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        // NotifyPropertyChanged will raise the PropertyChanged event, passing the source property that is being updated.
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
