/*
 * Names the business-rule violations, such as the duplicate column title that wfglist.addNewHeader
 * rejects through BusinessRuleException. Members take the values 0, 1, 2 and so on in the order
 * written, so inserting or reordering members changes their numbers.
 */
namespace Selnotec.Workflow.Processes.Design
{
	public enum BusinessRules
	{
		CantExportADatabindListInCSVFormat,
		CommandDoesntContainsSelect,
		CouldNotLoadProviderNameOrConnectionString,
		ListContainsAForbiddenCharacter,
		ListNameNeedToBeUnique,
		NoSemicolonAreAllowed,
		NoTwoColumnsWithSameNameAllowed,
		OnlyAdministratorCanPerformThisTask,
		OnlyAdministratorCanSaveADatabindedList,
		OnlyAdministratorCanReplaceADatabindedList,
		OnlyAdministratorCanSaveAListParticipant,
		OnlyAdministratorCanSaveAListName,
		OnlyAdministratorCanCreateANewList,
		OnlyTenColumnsAllowed,
		OrderByIsNotAllowedInCommand,
		CantConvertValueToNumeric,
		CantConvertValueToDate
	}
}
