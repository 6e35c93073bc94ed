/*
 * Defines the view description and helper items that go into the grid payload. EmptyView holds
 * optional fields that are dropped from the JSON when null. View fills those fields with defaults,
 * so a serialized View writes all of them. Participant pairs an id with a name, and QmaItem builds
 * action, keyword and function-name data from parameter rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;

namespace Selnotec.Workflow.Processes.Runtime
{
   public class EmptyView {
      /// <summary>
      /// With no PropertyName this is written as "Id"; an int is never null, so the null setting
      /// never drops it.
      /// </summary>
      [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
      public int Id;

      [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
      public string Name;

      [JsonProperty(PropertyName = "isShowOnPortal", NullValueHandling = NullValueHandling.Ignore)]
      public bool? IsShowOnPortal;

      [JsonProperty(PropertyName = "isShared", NullValueHandling = NullValueHandling.Ignore)]
      public bool? IsShared;

      [JsonProperty(PropertyName = "isCurrentUserAllowToReplaceSave", NullValueHandling = NullValueHandling.Ignore)]
      public bool? IsCurrentUserAllowToReplaceSave;

      [JsonProperty(PropertyName = "participantsOfSharing", NullValueHandling = NullValueHandling.Ignore)]
      public List<int> ParticipantsOfSharing;

      [JsonProperty(PropertyName = "participantsAvailable", NullValueHandling = NullValueHandling.Ignore)]
      public List<Participant> ParticipantsAvailable;
   }

    public class View : EmptyView{

      /// <summary>
      /// Gives every nullable field a value, so all of them are serialized; replace-save is allowed
      /// by default.
      /// </summary>
      public View(){
         this.Id = 0;
         this.Name = "";
         this.IsShowOnPortal = false;
         this.IsShared = false;
         this.ParticipantsOfSharing = new List<int>();
         this.ParticipantsAvailable = new List<Participant>();
         this.IsCurrentUserAllowToReplaceSave = true;
      }
   }

   public class Participant
   {
      [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
      public int Id;

      [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
      public string Name;

      //Constructor
      public Participant(int id, string name)
      {
         this.Id = id;
         this.Name = name;
      }
   }

   public class QmaItem{

      [JsonProperty(PropertyName = "a")]
      public List<string> A;

      [JsonProperty(PropertyName = "k")]
      public List<string> K;
      
      [JsonProperty(PropertyName = "rFN")]
      public string RFn;

      [JsonProperty(PropertyName = "cFN")]
      public string CFn;
      
      /// <summary>
      /// RESULT and KEYWORDS rows accumulate in A and K, while a later RETURN or COMMENT row
      /// overwrites the earlier value. Rows that match none of these are ignored.
      /// </summary>
      public QmaItem(IEnumerable<DataRow> rows){
         A = new List<string>();
         K = new List<string>();
         RFn = null;
         CFn = null;
         foreach (DataRow row in rows)
         {
            // The checks run in order, RESULT, KEYWORDS, RETURN, COMMENT, and the first
            // case-sensitive substring match wins, so PARAM "RESULT_KEYWORDS" goes to A only.
            string param = row["PARAM"].ToString();
            if (param.Contains("RESULT"))
               A.Add(row["VALUE_TEXT"].ToString());
            else if (param.Contains("KEYWORDS"))
               K.Add(row["VALUE_TEXT"].ToString());
            else if (param.Contains("RETURN"))
               RFn = row["VALUE_TEXT"].ToString();
            else if(param.Contains("COMMENT"))
               CFn = row["VALUE_TEXT"].ToString();
         }
      }
   }
}
