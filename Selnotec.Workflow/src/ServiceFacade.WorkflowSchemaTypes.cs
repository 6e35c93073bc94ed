/*
 * Defines named workflow schema entity kinds as a private enum, usable only inside ServiceFacade's
 * partial parts, with no behavior of its own.
 */
namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so Action is 0 and GlobalList
        /// is 25.
        /// </summary>
        private enum WorkflowSchemaTypes
        {

            Action,
            ActionParameter,
            ActionData,
            Activity,
            ActivityParameter,
            Application,
            ApplicationParameter,
            Category,
            Comment,
            DelegableProcessParticipant,
            Delegation,
            Directory,
            Favorite,
            GlobalParticipant,
            Group,
            LocalProcessParticipant,
            Process,
            ProcessFolder,
            ProcessData,
            ProcessParticipantProfile,
            Request,
            RequestData,
            User,
            View,
            WorkflowDataFile,
            /// <summary>
            /// Appending after GlobalList keeps existing numeric values; inserting earlier shifts
            /// every later one.
            /// </summary>
            GlobalList
        }
    }
}
