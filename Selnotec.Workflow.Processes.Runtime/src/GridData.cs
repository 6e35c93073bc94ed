/*
 * Collects a grid's view, column headers, rows and per-row metadata into one object that
 * Newtonsoft.Json turns into the grid payload. Callers add headers, then for each row call
 * AddNewItem and append cell values and metadata, which always go to the most recent row. Because
 * only AddNewItem adds rows, and it adds to Data and Metadata together, the two lists stay
 * index-aligned. The nested Header and MetaHeader types describe columns, and Header also carries
 * mapping info that is left out of the JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Selnotec.Workflow.Processes.Runtime {
    // Class to serialize JSON grid data for Work-Portal
   public class GridData {
       //** FIELDS
      [JsonProperty(PropertyName = "view")]
      public  View View;
      [JsonProperty(PropertyName = "isCreatedByCurrentUser")]
      public bool IsCreatedByCurrentUser;
      
      [JsonProperty(PropertyName = "headers")]
      public List<Header> Headers;
      [JsonProperty(PropertyName = "metaHeaders")]
      public List<MetaHeader> MetaHeaders;
      /// <summary>
      /// Each inner list is one row's cell values as strings, in the order they were appended.
      /// </summary>
      [JsonProperty(PropertyName = "data")]
      public List<List<string>> Data;
      /// <summary>
      /// Runs parallel to Data, so entry i holds the key/value metadata for row i.
      /// </summary>
      [JsonProperty(PropertyName = "metadata")]
      public List<Dictionary<string,string>> Metadata;
      [JsonProperty(PropertyName = "qmaData")]
      public Dictionary<string, QmaItem> QmaData;
      [JsonProperty(PropertyName = "qmaMaxActions")]
      public int QmaMaxActions;
      [JsonProperty(PropertyName = "monoProcess")]
      public string MonoProcess;
      [JsonProperty(PropertyName = "timeStamp")]
      public double TimeStamp;
      [JsonProperty(PropertyName = "supervisorMode")]
      public bool SupervisorMode;

      //** CONSTRUCTOR
      public GridData(int viewId) {
         View = new View { Id = viewId };
         Headers = new List<Header>();
         MetaHeaders = new List<MetaHeader>();
         Data = new List<List<string>>();
         Metadata = new List<Dictionary<string,string>>();
         QmaData = new Dictionary<string, QmaItem>();
         QmaMaxActions = 0;
         MonoProcess = null;
         // Milliseconds since the Unix epoch at construction, as a double that can carry a
         // fraction; for example, one second after the epoch gives 1000.0.
         TimeStamp = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds;
         SupervisorMode = false;
      }


      //** 1ST LEVEL - HEADER METHODS
      public void AddHeader(Header headerToAdd) {
         Headers.Add(headerToAdd);
      }


      //** 2ND LEVEL - COLUMN METHODS
      public void AddNewItem() {
         // Starts a new row and its metadata entry together; every later append call writes to
         // this row until AddNewItem is called again.
         Data.Add(new List<string>());
         Metadata.Add(new Dictionary<string, string>());
      }
      public void AddMetadataToLastItem(string key, string value){
         // Needs at least one AddNewItem call first, or the index is -1 and the list throws
         // ArgumentOutOfRangeException; Dictionary.Add throws ArgumentException if the key is
         // already on this row.
         Metadata[Metadata.Count - 1].Add(key, value);
      }
      public void AddMetaHeader(string name, string columnName){
         this.MetaHeaders.Add(new MetaHeader(name, columnName));
      }
      public void AddEmptyPropertyToLastItem(){
         // Appends an empty string so the row still has an entry at this cell position.
         AddPropertyToLastItem("");
      }
      public void AddPropertyToLastItem(int value){
         // The int is stored as its text, so 42 becomes "42".
         AddPropertyToLastItem(value.ToString());
      }
      public void AddPropertyToLastItem(string value){
         // Like the metadata method, this throws ArgumentOutOfRangeException if no row has been
         // started.
         Data[Data.Count - 1].Add(value);
      }


      public void SetIsCreatedByCurrentUser(int viewUserId, int currentUserId) {
         // A view user id of -1 matches any valid user. For example, current 5 with view -1 gives
         // true, current 5 with view 7 gives false, and current -1 gives false whatever the view
         // id.
         IsCreatedByCurrentUser = currentUserId > -1 && (viewUserId == -1 || viewUserId == currentUserId);
      }

      public void SetMapInfoOnLastHeader(string columnName)
      {
         // Needs at least one header, and maps the newest header to a single column.
         Headers[Headers.Count - 1].SetMapInfo(columnName);
      }


      //** VIEW STRUCTURE
      [JsonObject(MemberSerialization.OptIn)]
         public class Header {
         /// <summary>
         /// Null string fields are omitted from the JSON, while Editable is always written.
         /// </summary>
         [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
         public string Name;
         [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
         public string Type;
         [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
         public string Title;
         [JsonProperty(PropertyName = "format", NullValueHandling = NullValueHandling.Ignore)]
         public string Format;
         [JsonProperty(PropertyName = "width", NullValueHandling = NullValueHandling.Ignore)]
         public string Width;
         [JsonProperty(PropertyName = "culture", NullValueHandling = NullValueHandling.Ignore)]
         public string Culture;
         [JsonProperty(PropertyName = "precision", NullValueHandling = NullValueHandling.Ignore)]
         public string Precision;
         [JsonProperty(PropertyName = "tooltip", NullValueHandling = NullValueHandling.Ignore)]
         public string Tooltip;
         [JsonProperty(PropertyName = "editable")]
         public bool Editable;
         /// <summary>
         /// These fields have no JsonProperty, and the class is OptIn, so they never appear in the
         /// JSON.
         /// </summary>
         public string MapFormat = "";
         public List<string> MapColumnsName = new List<string>();

         public Header(string name, string type, string title) {
            Name = name;
            // A null type throws NullReferenceException; ToLower uses the current culture, so
            // "Date" becomes "date".
            Type = type.ToLower();
            Title = title;
            Editable = false;
         }

         public Header(string name, string type, string title, string mapColumnName) : this(name, type, title) {
            SetMapInfo(mapColumnName);
         }
         
         public void SetMapInfo(string columnName)
         {
            var columnNameList = new List<string> { columnName };
            // Shorthand for the two-argument overload with format "{0}"; it replaces any earlier
            // mapping.
            this.SetMapInfo("{0}", columnNameList);
         }

         public void SetMapInfo(string format, List<string> columnsName)
         {
            this.MapFormat = format;
            // Keeps the caller's list reference rather than a copy, so later changes to that list
            // show up here.
            this.MapColumnsName = columnsName;
         }
      }

      public class MetaHeader
      {
         [JsonProperty(PropertyName = "name")]
         public string Name;
         [JsonProperty(PropertyName = "columnName")]
         public string ColumnName;

         public MetaHeader(string name, string columnName)
         {
            this.Name = name;
            this.ColumnName = columnName;
         }
      }


   }
}
