namespace Selnotec.Workflow
{
using System;
using System.Collections;

public partial class ServiceFacade
{   
   /// <summary>
   /// Generates a global ID.
   /// </summary>
   /// <param name="type"> The workflow schema type.</param>
   /// <param name="id1"> The identifier of the relative ID.</param>
   /// <param name="id2"> The second part of the relative ID.</param>
   /// <returns>The global ID.</returns>
   static string RelativeIdToGlobalId(WorkflowSchemaTypes type, dynamic id1, dynamic id2)
   { 
      // The parts are joined with "---", which FromGlobalIdToRelativeId splits on to get them
      // back.
      return ToGlobalId(type, id1 + "---" + id2);
   }

   /// <summary>
   /// Generates a global ID.
   /// </summary>
   /// <param name="type"> The workflow schema type.</param>
   /// <param name="id1"> The identifier of the relative ID.</param>
   /// <param name="id2"> The second part of the relative ID.</param>
   /// <param name="id3"> The third part of the relative ID.</param>
   /// <returns>The global ID.</returns>
   static string RelativeIdToGlobalId(WorkflowSchemaTypes type, dynamic id1, dynamic id2, dynamic id3)
   {
      return ToGlobalId(type, id1 + "---" + id2 + "---" + id3);
   }

   /// <summary>
   /// Generates relative ID of an identifier.
   /// </summary>
   /// <param name="type"> The workflow schema type.</param>
   /// <param name="globalId"> The global ID</param>
   /// <returns>The relative ID.</returns>
   static string[] FromGlobalIdToRelativeId(WorkflowSchemaTypes type, string globalId)
   {
      // StringSplitOptions.None keeps empty parts so each part stays at its position. For example,
      // "5------7" splits into "5", "", "7". A part that itself contains "---" comes back as extra
      // elements.
      return FromGlobalId(type, globalId).Split(new string[] { "---" }, StringSplitOptions.None);
   }

   /// <summary>
   /// Generates a numeric key from an identifier.
   /// </summary>
   /// <param name="type"> The workflow schema type.</param>
   /// <param name="globalId"> The global ID</param>
   /// <returns>The numeric key.</returns>
   /// <exception cref="ArgumentException">The Id must contain a valid numeric value.</exception>
   static int FromGlobalIdToNumericId(WorkflowSchemaTypes type, string globalId)
   {
      string id = FromGlobalId(type, globalId);
      try
      {
         // The catch turns a parse failure or overflow (e.g. "2147483648") into one
         // ArgumentException, and the original exception is not kept.
         return int.Parse(id);
      }
      catch
      {
         throw new ArgumentException("The ID must contain a valid numeric value.");
      }
   }

   /// <summary>
   /// Generates a numeric key from a participant identifier.
   /// </summary>
   /// <param name="globalId"> The global ID</param>
   /// <returns>The numeric key.</returns>
   /// <exception cref="ArgumentException">The expected type is WorkflowSchemaTypes.GlobalParticipant or WorkflowSchemaTypes.LocalProcessParticipant.
   /// The Id must contain a valid numeric value.
   /// </exception>
   static int FromParticipantGlobalIdToNumericId(string globalId)
   {
      string id;
      try
      {
         // GlobalParticipant is tried first, and any failure falls through to
         // LocalProcessParticipant. The caller gets a single error only when both fail.
         id = FromGlobalId(WorkflowSchemaTypes.GlobalParticipant, globalId);
      }
      catch
      {
         try
         {
            id = FromGlobalId(WorkflowSchemaTypes.LocalProcessParticipant, globalId);
         }
         catch
         {
            throw new ArgumentException("The ID is invalid. The expected type is " + WorkflowSchemaTypes.GlobalParticipant.ToString() + " or " + WorkflowSchemaTypes.LocalProcessParticipant.ToString() + ".");
         }
      }

      try
      {
         return int.Parse(id);
      }
      catch
      {
         throw new ArgumentException("The ID must contain a valid numeric value.");
      }

   }

   /// <summary>
   /// Values of fields are read from the payload input.
   /// </summary>
   /// <param name="fieldNames"> The list of fields to be added in collection.</param>
   /// <param name="payloadInput">The payload input.</param>
   /// <returns>The list of fields.</returns>
   static Hashtable GetFieldsFromInput(System.Collections.Generic.IEnumerable<string> fieldNames, dynamic payloadInput)
   {
      Hashtable fields = new Hashtable();
      // The payload must implement IDictionary<string, object>, or the cast throws
      // InvalidCastException.
      System.Collections.Generic.IDictionary<string, object> dictionary = (System.Collections.Generic.IDictionary<string, object>)payloadInput;
      foreach (string fieldName in fieldNames)
      {
         // Names absent from the payload are skipped rather than stored as null.
         if (dictionary.ContainsKey(fieldName))
         {
            // Hashtable.Add throws if fieldNames repeats a name that the payload contains.
            fields.Add(fieldName, dictionary[fieldName]);
         }
      }
      return fields;
   }

   /// <summary>
   /// Retrieves the specified action.
   /// </summary>
   /// <param name="viewer">The current user.</param>
   /// <param name="payload">The payload input.</param>
   /// <returns>The action description.</returns>
   dynamic GetAction(Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
   {
      bool isSameAsViewer;
      Selnotec.Workflow.Security.WorkflowUserIdentity user =  GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
      int requestNumber, actionNumber;
      GetActionNumbersFromPayload(payload, out requestNumber, out actionNumber);
      Selnotec.Workflow.Processes.Runtime.ActionFilters actionFilters = new Selnotec.Workflow.Processes.Runtime.ActionFilters();
      actionFilters.RequestNumber = requestNumber;
      actionFilters.ActionNumber = actionNumber;
      Hashtable translations = new Hashtable();
      translations.Add("NAME", "ACTIVITY_NAME");
      translations.Add("ID_USER_REQUESTER", "AI_ID_USER_REQUESTER");
      // The action is read through the read-only database connection.
      Selnotec.Workflow.Processes.Runtime.ActionsManager actionsManager = new Selnotec.Workflow.Processes.Runtime.ActionsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
      return this.GetActionResponse(actionsManager.GetAction(viewer, user, actionFilters), translations, false, user, payload);
   }
}
}
