namespace Selnotec.Workflow.Processes.Design {
   using System;
   using System.Data;
   using System.Data.Common;
   using Selnotec.My.Collections;
   using Selnotec.My.Data;
   using Selnotec.Workflow.Processes.Runtime;
   using System.Collections;

   /// <summary>
   /// Definition of the CategoriesManager class.
   /// <para>
   /// For more information, see the help reference of
   /// the Selnotec.Workflow.Processes.Design.dll library.
   /// </para>
   /// </summary>
   /// <remarks>
   /// For internal use by the workflow engine only.
   /// </remarks>
   public class CategoriesManager {
      #region Fields

      /// <summary>
      /// Transaction state is held by this DataAccess instance, so work that must share one
      /// transaction has to go through the same manager.
      /// </summary>
      private readonly DataAccess myDataAccess;

      #endregion

      #region Constructors

      /// <summary>
      /// Represents the <b>CategoriesManager</b> class.
      /// </summary>
      /// <param name="providerName">Database provider name.</param>
      /// <param name="connectionString">Database connection string.</param>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public CategoriesManager( string providerName, string connectionString ) {
         this.myDataAccess = new DataAccess( providerName, connectionString );
      }

      #endregion

      #region Methods and functions members

      /// <summary>
      /// Adds a category to the output model.
      /// </summary>
      /// <param name="inputFields">Collection of object properties.</param>
      /// <param name="restrictNamesToAnsi">
      /// RestricNamesToANSI setting.
      /// <para>
      /// The RestricNamesToAnsi setting is given
      /// by the Selnotec.Workflow.Engine.Common.RestricNamesToAnsi property.
      /// </para>
      /// </param>
      /// <returns>Newly created identifier.</returns>
      /// <exception cref="System.ArgumentException">
      /// The name or description for the object has not been defined,
      /// or the name for the object is not unique.
      /// </exception>
      public Int32 CreateCategory( Hashtable inputFields, Boolean restrictNamesToAnsi ) {
         return this.CreateOrUpdateCategory( false, 0, inputFields, restrictNamesToAnsi );
      } // CreateCategory

      /// <summary>
      /// Create requires a non-empty name and description. Update changes only the fields whose
      /// keys are present in inputFields; a present key with a null or empty value is rejected
      /// rather than clearing the column. A value that is not a String throws InvalidCastException.
      /// </summary>
      private int CreateOrUpdateCategory( Boolean isUpdateMode, Int32 categoryId, Hashtable inputFields, Boolean restrictNamesToAnsi ) {
         DataSet ds;
         DataRow dr;

         if ( isUpdateMode ) {
            ds = this.GetCategory( categoryId );
            // When the category does not exist the table is empty and Rows[0] throws
            // IndexOutOfRangeException, which is the documented failure for UpdateCategory.
            dr = ds.Tables[0].Rows[0];
            // The identifier is read back from the loaded row, so the returned value is the stored
            // one.
            categoryId = DataAccess.GetInt32FieldValue( dr, "ID_CATEGORY", 0 );
         }
         else {
            ds = this.GetEmptyCategory();
            dr = ds.Tables[0].NewRow();
            // A new identifier is the highest stored ID_CATEGORY plus one; with categories 3 and 7
            // stored the new one gets 8, and with none stored it gets 1.
            categoryId = this.GetNewCategoryIdentifier();
            dr["ID_CATEGORY"] = categoryId;
         }

         String name = inputFields.Contains( "name" ) ? ( String )inputFields["name"] : null;
         if ( inputFields.Contains( "name" ) && !String.IsNullOrEmpty( name ) ) {
            // The name is encoded before the uniqueness check, so the check compares the same form
            // that is stored in NAME; two inputs that encode to the same value count as
            // duplicates.
            name = Helper.EncodeName( name, true, null, restrictNamesToAnsi );
            // On update the category's own row is excluded, so saving a category under its current
            // name is not treated as a duplicate; on create any existing row with that name is a
            // conflict.
            if ( isUpdateMode ? !this.IsCategoryUnique( name, categoryId ) : this.CategoryNameExists( name ) ) {
               throw new ArgumentException( "The category name already exists." );
            }
            dr["NAME"] = name;
         }
         else if ( !isUpdateMode ) {
            // In create mode this point is reached only when the name key is missing or its value
            // is empty.
            if ( !inputFields.Contains( "name" ) || String.IsNullOrEmpty( name ) ) {
               throw new ArgumentException( "A category name is required." );
            }
         }
         else if ( inputFields.Contains( "name" ) && String.IsNullOrEmpty( name ) ) {
            throw new ArgumentException( "A category name is required." );
         }
         String description = inputFields.Contains( "description" ) ? ( String )inputFields["description"] : null;
         if ( inputFields.Contains( "description" ) && !String.IsNullOrEmpty( description ) ) {
            dr["DESCRIPTION"] = description;
         }
         else if ( !isUpdateMode ) {
            if ( !inputFields.Contains( "description" ) || String.IsNullOrEmpty( description ) ) {
               throw new ArgumentException( "A category description is required." );
            }
         }
         else if ( inputFields.Contains( "description" ) && String.IsNullOrEmpty( description ) ) {
            throw new ArgumentException( "A category description is required." );
         }

         // Only a new row is added here; in update mode the loaded row is already in the table and
         // editing it marked it as modified.
         if ( !isUpdateMode ) {
            ds.Tables[0].Rows.Add( dr );
         }
         // The row state decides the write: an added row is inserted and a modified row is
         // updated.
         this.UpdateCategoryCore( ds );

         return categoryId;
      } // CreateOrUpdateCategory

      /// <summary>
      /// Deletes a category from the output model.
      /// </summary>
      /// <param name="categoryId">Identifier of the category to delete.</param>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      /// <exception cref="System.ArgumentException">
      /// The category does not exist.
      /// </exception>
      /// <exception cref="System.InvalidOperationException">
      /// The object cannot be deleted.
      /// </exception>
      public void DeleteCategory( Int32 categoryId ) {
         // CanDeleteCategory throws ArgumentException for an unknown identifier, so that error
         // comes before the in-use check.
         if ( !this.CanDeleteCategory( categoryId ) ) {
            throw new InvalidOperationException( "The category cannot be deleted." );
         }
         this.DeleteCategoryCore( categoryId );
      } // DeleteCategory

      /// <summary>
      /// Implementation of the DeleteCategory method.
      /// Deletes a category without checking whether it can be deleted.
      /// </summary>
      /// <param name="categoryId">Identifier of the category to delete.</param>
      public void DeleteCategoryCore( Int32 categoryId ) {
         // A transaction is opened only when none is active; otherwise this call joins the
         // caller's transaction and leaves commit and rollback to the caller.
         Boolean autoTransaction = !this.myDataAccess.IsActiveTransaction;
         if ( autoTransaction ) {
            this.myDataAccess.BeginTransaction();
         }

         DbDataAdapter da = null;
         DataSet ds = null;

         try {
            // Delete category.
            String sql = "DELETE FROM WFCATEGORY WHERE ID_CATEGORY=@ID_CATEGORY";
            da = this.myDataAccess.CreateDeleteAdapter( sql );

            // Only the key column is loaded because the delete adapter needs nothing else to find
            // the row.
            ds = this.GetCategory( categoryId, new String[] { "ID_CATEGORY" } );
            // When the category does not exist no row is marked deleted, so nothing is removed and
            // no error is raised here.
            if ( ds.Tables[0].Rows.Count > 0 ) {
               ds.Tables[0].Rows[0].Delete();
            }

            this.myDataAccess.ExecuteUpdates( da, ds, "WFCATEGORY" );

            if ( autoTransaction ) {
               this.myDataAccess.CommitTransaction();
            }
         }
         catch {
            // Be sure to do the rollback if the local transaction is not part of another transaction.
            if ( autoTransaction ) {
               // Rollback happens only for a transaction this method opened; a caller's
               // transaction is left for the caller to end.
               this.myDataAccess.RollbackTransaction();
            }
            // Re-throw the exception so the caller know that an error has occured.
            throw;
         }
         finally {
            if ( da != null ) {
               da.Dispose();
            }
            if ( ds != null ) {
               ds.Dispose();
            }
         }
      } // DeleteCategoryCore

      /// <summary>
      /// Updates a category in the output model.
      /// </summary>
      /// <param name="categoryId">Identifier of the category to update.</param>
      /// <param name="inputFields">Collection of object properties.</param>
      /// <param name="restrictNamesToAnsi">
      /// RestricNamesToANSI setting.
      /// <para>
      /// The RestricNamesToAnsi setting is given
      /// by the Selnotec.Workflow.Engine.Common.RestricNamesToAnsi property.
      /// </para>
      /// </param>
      /// <exception cref="System.ArgumentException">
      /// Some non nullable properties are empty, or some defined properties are not unique.
      /// </exception>
      /// <exception cref="System.IndexOutOfRangeException">
      /// The category does not exist.
      /// </exception>
      /// <returns>Identifier of the updated category.</returns>
      public Int32 UpdateCategory( Int32 categoryId, Hashtable inputFields, bool restrictNamesToAnsi ) {
         return this.CreateOrUpdateCategory( true, categoryId, inputFields, restrictNamesToAnsi );
      } // UpdateCategory

      /// <summary>
      /// Implementation of the UpdateCategory method.
      /// Updates a category in the output model.
      /// </summary>
      /// <param name="updatedData">DataSet that contains the updated data.</param>
      public void UpdateCategoryCore( DataSet updatedData ) {
         // Same rule as the delete: a transaction is opened only when none is active, so this
         // write can take part in a larger one.
         Boolean autoTransaction = !this.myDataAccess.IsActiveTransaction;
         if ( autoTransaction ) {
            this.myDataAccess.BeginTransaction();
         }

         DbDataAdapter da = null;
         try {
            // Update category.
            String sql = "SELECT ID_CATEGORY, NAME, DESCRIPTION FROM WFCATEGORY WHERE ID_CATEGORY=@ID_CATEGORY";
            // The adapter is built over the three stored columns, so the data set passed in should
            // carry the columns that CreateOrUpdateCategory fills.
            da = this.myDataAccess.CreateAdapter( sql, true );
            this.myDataAccess.ExecuteUpdates( da, updatedData, "WFCATEGORY" );

            if ( autoTransaction ) {
               this.myDataAccess.CommitTransaction();
            }
         }
         catch {
            // Be sure to do the rollback if the local transaction is not part of another transaction.
            if ( autoTransaction ) {
               this.myDataAccess.RollbackTransaction();
            }
            // Re-throw the exception so the caller know that an error has occured.
            throw;
         }
         finally {
            if ( da != null ) {
               da.Dispose();
            }
         }
      } // UpdateCategoryCore

      /// <summary>
      /// Indicates whether a category can be deleted.
      /// </summary>
      /// <param name="categoryId">Identifier of the category to test.</param>
      /// <returns>
      /// false if the category is referenced by one
      /// or more processes, otherwise true.
      /// </returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      /// <exception cref="System.ArgumentException">
      /// The category does not exist.
      /// </exception>
      public Boolean CanDeleteCategory( Int32 categoryId ) {
         if ( !this.CategoryExists( categoryId ) ) {
            throw new ArgumentException( "The category does not exist." );
         }

         Hashtable parameters = new Hashtable();
         String sql = "SELECT COUNT(ID_CATEGORY) FROM WFPROCESS_CATEGORY WHERE ID_CATEGORY=@ID_CATEGORY";

         parameters.Add( "@ID_CATEGORY", categoryId );

         // A category is deletable only when no process link in WFPROCESS_CATEGORY refers to it; 0
         // is the fallback value passed for the result.
         return DataAccess.GetInt32FieldValue( this.myDataAccess.ExecuteScalar( sql, parameters ), 0 ) == 0;
      } // CanDeleteCategory

      /// <summary>
      /// Indicates whether a category exists in the output model.
      /// </summary>
      /// <param name="categoryId">Identifier to test.</param>
      /// <returns>True if the category exists, otherwise False.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public Boolean CategoryExists( Int32 categoryId ) {
         Hashtable parameters = new Hashtable();

         String sql = "SELECT COUNT(WFCATEGORY.ID_CATEGORY) ";
         sql += "FROM WFCATEGORY ";
         sql += "WHERE WFCATEGORY.ID_CATEGORY=@ID_CATEGORY";

         parameters.Add( "@ID_CATEGORY", categoryId );

         // Any non-zero count means the identifier exists; 0 is the fallback value passed for the
         // result.
         return DataAccess.GetInt32FieldValue( this.myDataAccess.ExecuteScalar( sql, parameters ), 0 ) != 0;
      } // CategoryExists

      /// <summary>
      /// Indicates whether a category exist in the output model.
      /// </summary>
      /// <param name="categoryName">Name to test.</param>
      /// <returns>True if the category exists, otherwise False.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public Boolean CategoryNameExists( String categoryName ) {
         Hashtable parameters = new Hashtable();

         String sql = "SELECT COUNT(WFCATEGORY.ID_CATEGORY) ";
         sql += "FROM WFCATEGORY ";
         sql += "WHERE WFCATEGORY.NAME=@NAME";

         parameters.Add( "@NAME", categoryName );

         return DataAccess.GetInt32FieldValue( this.myDataAccess.ExecuteScalar( sql, parameters ), 0 ) != 0;
      } // CategoryNameExists

      /// <summary>
      /// Returns the number of exisiting category objects.
      /// </summary>
      /// <param name="filterCriteria">Collection of filter criteria.</param>
      /// <returns>Number of category objects.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public Int32 CountCategories( FilterCriteriaCollection filterCriteria ) {
         // processId is ignored when filterProcess is false, so -1 only fills the argument.
         return this.CountCategories( filterCriteria, false, -1 );
      } // CountCategories

      /// <summary>
      /// Returns the number of exisiting category objects.
      /// </summary>
      /// <param name="filterCriteria">Collection of filter criteria.</param>
      /// <param name="filterProcess">True if filtering by process, otherwise false.</param>
      /// <param name="processId">Owner process identifier.</param>
      /// <returns>Number of category objects.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public Int32 CountCategories( FilterCriteriaCollection filterCriteria, Boolean filterProcess, Int32 processId ) {
         Hashtable parameters = new Hashtable();
         String sql = "SELECT COUNT(WFCATEGORY.ID_CATEGORY) FROM WFCATEGORY";

         if ( filterProcess ) {
            sql += ", WFPROCESS_CATEGORY";
            sql += " WHERE WFCATEGORY.ID_CATEGORY=WFPROCESS_CATEGORY.ID_CATEGORY";
            // The count is limited to categories linked to the given process, the same way
            // GetCategories filters them.
            sql += " AND WFPROCESS_CATEGORY.ID_PROCESS=@ID_PROCESS";
            parameters.Add( "@ID_PROCESS", processId );

            // WHERE is already present from the join, so the criteria are joined with AND.
            sql += this.myDataAccess.BuildFilterCriterias( parameters, filterCriteria, "AND" );
         }
         else {
            sql += this.myDataAccess.BuildFilterCriterias( parameters, filterCriteria, "WHERE" );
         }

         return Convert.ToInt32( this.myDataAccess.ExecuteScalar( sql, parameters, "WFCATEGORY" ) );
      } // CountCategories

      /// <summary>
      /// Retrieves an empty collection of category objects.
      /// </summary>
      /// <returns>Empty DataSet containing all the object columns.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public DataSet GetEmptyCategory() {
         return this.GetEmptyCategory( null );
      } // GetEmptyCategory

      /// <summary>
      /// Core implementation of the GetEmptyCategory method.
      /// Returns an empty DataSet having the properties defined in the string array.
      /// </summary>
      /// <param name="columns">Object properties to include.</param>
      /// <returns>Empty DataSet containing the specified columns.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public DataSet GetEmptyCategory( String[] columns ) {
         // Identifier -1 is used to get the column layout with no rows; identifiers produced by
         // GetNewCategoryIdentifier start at 1.
         return this.GetCategory( -1, columns );
      } // GetEmptyCategory

      /// <summary>
      /// Retrieves a collection of category objects.
      /// </summary>
      /// <param name="pageNumber">Page to return.</param>
      /// <param name="pageSize">Number of objects per page.</param>
      /// <param name="selectedColumns">Object properties to include.</param>
      /// <param name="sortColumns">Sort criteria.</param>
      /// <param name="filterCriteria">Collection of filter criteria.</param>
      /// <returns>DataSet containing category objects.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public DataSet GetCategories( Int32 pageNumber, Int32 pageSize, String[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteria ) {
         // processId is ignored when filterProcess is false, so -1 only fills the argument.
         return this.GetCategories( pageNumber, pageSize, selectedColumns, sortColumns, filterCriteria, false, -1 );
      } // GetCategories

      /// <summary>
      /// Retrieves a collection of category objects.
      /// </summary>
      /// <param name="pageNumber">Page to return.</param>
      /// <param name="pageSize">Number of objects per page.</param>
      /// <param name="selectedColumns">Object properties to include.</param>
      /// <param name="sortColumns">Sort criteria.</param>
      /// <param name="filterCriteria">Collection of filter criteria.</param>
      /// <param name="filterProcess">True or false if the query is filtered by process.</param>
      /// <param name="processId">Owner process identifier.</param>
      /// <returns>DataSet containing category objects.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public DataSet GetCategories( Int32 pageNumber, Int32 pageSize, String[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteria, Boolean filterProcess, Int32 processId ) {
         Hashtable parameters = new Hashtable();
         Hashtable fullExpressions = new Hashtable();
         String selectStatement;
         String sqlCommandText;

         // Determine the appropriate SELECT statement.
         if ( selectedColumns == null ) {
            // A null column list selects every stored column and no calculated ones.
            selectStatement = "WFCATEGORY.*";
         }
         else {
            // Hashtable.Add throws ArgumentException when a column is requested twice, including
            // "*" given twice.
            foreach ( String column in selectedColumns ) {
               switch ( column ) {
                  case "*":
                     fullExpressions.Add( "WFCATEGORY.*", null );
                     break;
                  // Calculated columns.
                  case "NB_UTILIZATION":
                     // NB_UTILIZATION is computed per row as the number of process links to that
                     // category, so it can be selected but never written back.
                     fullExpressions.Add( column, "(SELECT COUNT(*) FROM WFPROCESS_CATEGORY WHERE ID_CATEGORY=WFCATEGORY.ID_CATEGORY)" );
                     break;
                  default:
                     fullExpressions.Add( column, null );
                     break;
               }
            }
            selectStatement = this.myDataAccess.BuildSelectStatement( fullExpressions );
         }

         sqlCommandText = "SELECT " + selectStatement + " FROM WFCATEGORY";

         // Process filtering.
         if ( filterProcess ) {
            // The join keeps only the categories linked to the given process; a category without
            // links to it is not returned.
            sqlCommandText += ", WFPROCESS_CATEGORY";
            sqlCommandText += " WHERE WFCATEGORY.ID_CATEGORY=WFPROCESS_CATEGORY.ID_CATEGORY";
            sqlCommandText += " AND WFPROCESS_CATEGORY.ID_PROCESS=@ID_PROCESS";
            parameters.Add( "@ID_PROCESS", processId );
            // The join already started the WHERE clause, so further criteria are appended with
            // AND.
            sqlCommandText += this.myDataAccess.BuildFilterCriterias( parameters, filterCriteria, "AND" );
         }
         else {
            // Without the process join the criteria open the WHERE clause themselves.
            sqlCommandText += this.myDataAccess.BuildFilterCriterias( parameters, filterCriteria, "WHERE" );
         }

         // Apply sorting.
         if ( sortColumns != null ) {
            // Without sort columns no ORDER BY is added and the row order is left to the database.
            sqlCommandText += this.myDataAccess.BuildOrderByStatement( sortColumns );
         }

         // Return the requested page.
         return this.myDataAccess.ExecuteQuery( sqlCommandText, parameters, "WFCATEGORY", pageNumber, pageSize );
      } // GetCategories

      /// <summary>
      /// Retrieves a single category.
      /// </summary>
      /// <param name="categoryId">Identifier of the category to return.</param>
      /// <returns>DataSet containing the specified category.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public DataSet GetCategory( Int32 categoryId ) {
         return this.GetCategory( categoryId, null );
      } // GetCategory

      /// <summary>
      /// Retrieves a single category.
      /// </summary>
      /// <param name="categoryId">Identifier of the category to return.</param>
      /// <param name="selectedColumns">Category properties to include.</param>
      /// <returns>DataSet containing the specified category.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public DataSet GetCategory( Int32 categoryId, String[] selectedColumns ) {
         FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();

         // Filtering on the key gives at most one row, which is what GetCategory callers read at
         // Rows[0].
         filterCriteria.Add( new FilterCriteria( "ID_CATEGORY", categoryId, ComparisonOperators.Equal ) );
         return this.GetCategories( 0, 0, selectedColumns, null, filterCriteria );
      } // GetCategory

      /// <summary>
      /// Returns a new category identifier that does not already exist.
      /// </summary>
      /// <returns>New category identifier.</returns>
      public Int32 GetNewCategoryIdentifier() {
         String sql = "SELECT MAX(ID_CATEGORY) FROM WFCATEGORY";

         // When no category exists, the first identifier is 1.
         return DataAccess.GetInt32FieldValue( this.myDataAccess.ExecuteScalar( sql ), 0 ) + 1;
      } // GetNewCategoryIdentifier

      /// <summary>
      /// Indicates whether a category name is unique within the categories list.
      /// </summary>
      /// <param name="categoryName">Name to test.</param>
      /// <param name="categoryId">Identifier of the category to use.</param>
      /// <returns>True if the name is unique, otherwise false.</returns>
      /// <remarks>
      /// For more information, see the online help for the
      /// Selnotec.Workflow.Processes.Design namespace.
      /// </remarks>
      public Boolean IsCategoryUnique( String categoryName, Int32 categoryId ) {
         Hashtable parameters = new Hashtable();
         // The category's own row is excluded so its current name does not count against it.
         String sql = "SELECT COUNT(ID_CATEGORY) FROM WFCATEGORY WHERE NAME=@NAME AND ID_CATEGORY <> @ID_CATEGORY";

         parameters.Add( "@NAME", categoryName );
         parameters.Add( "@ID_CATEGORY", categoryId );

         return DataAccess.GetInt32FieldValue( this.myDataAccess.ExecuteScalar( sql, parameters ), 0 ) == 0;
      } // IsCategoryUnique

      #endregion
   }
}
