/*
 * Turns application records from the data layer into response objects and resolves which
 * application or application parameter a request refers to. GetApplicationResponse maps one
 * DataRowView to an anonymous object and hides configuration, credential and URL values from
 * callers who are not administrators. GetApplicationNumber turns a request payload into a numeric
 * application id, using either its global id or its name. GetApplicationParameter checks the
 * viewer's role, takes the application and parameter ids from the payload arguments, loads the
 * parameter over the read-only connection and passes the first row to
 * GetApplicationParametersResponse.
 */
namespace Selnotec.Workflow
{
  using System;
  using System.Data;
  using Selnotec.My.Data;
  using Selnotec.My.Security;
  using Selnotec.Security;
  using Selnotec.Workflow.Processes.Design;
  using Selnotec.Workflow.Security;

  public partial class ServiceFacade
  {
    /// <summary>
    /// Returns one of two anonymous objects with identical property names and types, so callers see
    /// the same shape whichever path runs; IsDefault, IsActive and the context schema flag are read
    /// from text columns through ConvertLiteralToBoolean.
    /// </summary>
    private object GetApplicationResponse(DataRowView row, UserIdentity user)
    {
      string applicationUrl;
      // Non-administrators return early with ApplicationUrl set to null; the (string)null cast
      // gives that property the string type, so this object matches the shape of the one built for
      // administrators.
      if (!user.IsAdministrator)
        return new
        {
          ApplicationId = ToGlobalId(WorkflowSchemaTypes.Application, row["ID_APPLICATION"]),
          Name = DataAccess.GetStringFieldValue(row["NAME"]),
          Description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]),
          ApplicationTypeId = DataAccess.GetStringFieldValue(row["ID_APP_TYPE"]),
          ApplicationUrl = (string)null,
          ApplicationWsdlUrl = user.IsAdministrator ?
            DataAccess.GetStringFieldValue(row["WSDL_URL"]) : null,
          ApplicationUsername = user.IsAdministrator ?
            DataAccess.GetStringFieldValue(row["USERNAME"]) : null,
          ApplicationPassword = user.IsAdministrator ?
            string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row["PASSWORD"])) ? null :
              this.settings.ApplicationSecurityPasswordSymmetricEncryptionMode == "AES" ? CryptographyHelper.DecryptAes(DataAccess.GetStringFieldValue(row["PASSWORD"]), this.settings.ApplicationSecurityPasswordSymmetricEncryptionKey) :
                (string.IsNullOrEmpty(this.settings.ApplicationSecurityPasswordSymmetricEncryptionKey) ?
                CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(row["PASSWORD"])) :
                CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(row["PASSWORD"]), this.settings.ApplicationSecurityPasswordSymmetricEncryptionKey)) : null,
          ApplicationAssembly = user.IsAdministrator ?
            DataAccess.GetStringFieldValue(row["ASSEMBLY"]) : null,
          ApplicationClass = user.IsAdministrator ?
            DataAccess.GetStringFieldValue(row["CLASS"]) : null,
          ApplicationWebMethod = user.IsAdministrator ?
            DataAccess.GetStringFieldValue(row["WEBMETHOD"]) : null,
          ApplicationEncryptionType = user.IsAdministrator ?
            DataAccess.GetStringFieldValue(row["ENCTYPE"]) : null,
          ApplicationContextSchema = user.IsAdministrator ?
            string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row["CONTEXT_SCHEMA"])) ? null :
              DataAccess.GetStringFieldValue(row["CONTEXT_SCHEMA"]).ToUpperInvariant() : null,
          ApplicationContextSchemaIsEmbedded = user.IsAdministrator ?
            (bool?)ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["CONTEXT_SCHEMA_EMBEDDED"])) : null,
          IsDefault = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["DEFAULTAPP"])),
          IsActive = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["ACTIVE"])),
          ApplicationClientId = user.IsAdministrator ? DataAccess.GetStringFieldValue(row["CLIENT_ID"]) : null
        };

      // The comparison is ordinal and case-sensitive, so only the exact type id INWEBHOOK gets a
      // generated URL; a type id of inwebhook falls through to the stored URL.
      if (DataAccess.GetStringFieldValue(row["ID_APP_TYPE"]).Equals("INWEBHOOK"))
      {
        // The hook URL is the configured base URL followed by /hooks/ and the row's token, so a
        // base of B and a token of T give B/hooks/T.
        applicationUrl = this.settings.ApplicationUrl + "/hooks/" + DataAccess.GetStringFieldValue(row["TOKEN"]);
      }
      else
      {
        applicationUrl = DataAccess.GetStringFieldValue(row["URL"]);
      }

      // An empty stored password becomes null. If the encryption mode setting is exactly "AES",
      // the password is decrypted with DecryptAes and the configured key; otherwise MD5Decrypt
      // runs with that key, or without a key when the key setting is empty. A non-empty context
      // schema is upper-cased with invariant culture.
      return new
      {
        ApplicationId = ToGlobalId(WorkflowSchemaTypes.Application, row["ID_APPLICATION"]),
        Name = DataAccess.GetStringFieldValue(row["NAME"]),
        Description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]),
        ApplicationTypeId = DataAccess.GetStringFieldValue(row["ID_APP_TYPE"]),
        ApplicationUrl = applicationUrl,
        ApplicationWsdlUrl = user.IsAdministrator ?
          DataAccess.GetStringFieldValue(row["WSDL_URL"]) : null,
        ApplicationUsername = user.IsAdministrator ?
          DataAccess.GetStringFieldValue(row["USERNAME"]) : null,
        ApplicationPassword = user.IsAdministrator ?
          string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row["PASSWORD"])) ? null :
            this.settings.ApplicationSecurityPasswordSymmetricEncryptionMode == "AES" ? CryptographyHelper.DecryptAes(DataAccess.GetStringFieldValue(row["PASSWORD"]), this.settings.ApplicationSecurityPasswordSymmetricEncryptionKey) :
              (string.IsNullOrEmpty(this.settings.ApplicationSecurityPasswordSymmetricEncryptionKey) ?
              CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(row["PASSWORD"])) :
              CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(row["PASSWORD"]), this.settings.ApplicationSecurityPasswordSymmetricEncryptionKey)) : null,
        ApplicationAssembly = user.IsAdministrator ?
          DataAccess.GetStringFieldValue(row["ASSEMBLY"]) : null,
        ApplicationClass = user.IsAdministrator ?
          DataAccess.GetStringFieldValue(row["CLASS"]) : null,
        ApplicationWebMethod = user.IsAdministrator ?
          DataAccess.GetStringFieldValue(row["WEBMETHOD"]) : null,
        ApplicationEncryptionType = user.IsAdministrator ?
          DataAccess.GetStringFieldValue(row["ENCTYPE"]) : null,
        ApplicationContextSchema = user.IsAdministrator ?
          string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row["CONTEXT_SCHEMA"])) ? null :
            DataAccess.GetStringFieldValue(row["CONTEXT_SCHEMA"]).ToUpperInvariant() : null,
        ApplicationContextSchemaIsEmbedded = user.IsAdministrator ?
          (bool?)ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["CONTEXT_SCHEMA_EMBEDDED"])) : null,
        IsDefault = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["DEFAULTAPP"])),
        IsActive = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["ACTIVE"])),
        ApplicationClientId = user.IsAdministrator ? DataAccess.GetStringFieldValue(row["CLIENT_ID"]) : null
      };
    }

    /// <summary>
    /// An id property takes precedence over name when the payload has both, and a payload with
    /// neither throws an ArgumentException.
    /// </summary>
    private int GetApplicationNumber(dynamic payload)
    {
      if (HasProperty(payload, "id"))
      {
        // The payload id is a global id, which is converted back to the numeric key for the
        // Application schema type.
        return FromGlobalIdToNumericId(WorkflowSchemaTypes.Application, (string)payload.id);
      }
      else if (HasProperty(payload, "name"))
      {
        // A name lookup needs a database query, so it uses the read-only provider and connection
        // string.
        ApplicationsManager manager = new ApplicationsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
        return manager.GetApplicationId((string)payload.name);
      }
      else
      {
        throw new ArgumentException("An application ID or an application name is required.");
      }
    }

    private object GetApplicationParameter(WorkflowUserIdentity viewer, dynamic payload)
    {
      // The role check runs before the payload is read, so a caller without the right role gets
      // UnauthorizedAccessException even if the arguments are malformed.
      if (!viewer.IsAdministrator && !viewer.IsProcessFolderManager)
        throw new UnauthorizedAccessException("Unauthorized access to the application parameter.");

      // Both ids come from payload.args, not from the payload itself as in GetApplicationNumber.
      GetParameterNumbers(payload.args, out int applicationId, out int parameterId);
      ApplicationsManager am = new ApplicationsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
      // Only the first row of the first returned table is mapped, and DataView's indexer throws
      // when the query returns no rows.
      return GetApplicationParametersResponse(am.GetParameter(applicationId, parameterId).Tables[0].DefaultView[0]);
    }
  }
}
