/*
 * A Json.NET converter that HTML-attribute-encodes string values as they are written, so
 * characters such as quotes, ampersands and less-than signs reach the output escaped. It only
 * supports writing.
 */
using System;
using System.Web;
using Newtonsoft.Json;

namespace Selnotec.Workflow.Processes.Runtime
{
   public class HtmlEncodeForInlineJson : JsonConverter
   {
      public override bool CanConvert(Type objectType)
      {
         return objectType == typeof(string); // this converter works only for string
      }

      public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
      {
         // Reading is unsupported, so deserializing through this converter throws.
         throw new NotSupportedException();
      }

      public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
      {
         if (value is string)
         {
            writer.WriteValue(HttpUtility.HtmlAttributeEncode(value.ToString()));
         }
         else
         {
            // Non-string values are written unchanged.
            writer.WriteValue(value);
         }
      }
   }
}
