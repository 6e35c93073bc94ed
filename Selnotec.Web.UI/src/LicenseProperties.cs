/*
 * Reads edition, time limit and seat counts from the license of an AbstractPageController and
 * returns them as typed values. Each property goes through parent.License on every read and caches
 * nothing, so results follow the license object's current state. Edition maps the license type
 * text onto the Editions enum, and IsTrial builds on that mapping.
 */
using Selnotec.My.Enums;
using DeployLX.Licensing.v5;
using System;

namespace Selnotec.Web.UI
{
    public class LicenseProperties
    {
        private readonly AbstractPageController parent;

        public LicenseProperties(AbstractPageController parent)
        {
            this.parent = parent;
        }

        #region License - Edition

        /// <summary>
        /// Also true for any license type the Edition switch does not recognise, because those
        /// types map to Trial.
        /// </summary>
        public bool IsTrial
        {
            get
            {
                return this.Edition == Editions.Trial;
            }
        }

        /// <summary>
        /// For limits other than DiscPerUpdate, the end is the current UTC time plus the monitor's
        /// remaining time: 5 days remaining gives now plus 5 days. For DiscPerUpdate, the limit's
        /// AbsoluteDate is returned.
        /// </summary>
        public DateTime TrialEnds
        {
            get
            {
                if (parent.License.GetTimeMonitor().TimeLimit.TimeLimitType != TimeLimitType.DiscPerUpdate)
                {
                    var utcdate = DateTime.UtcNow;
                    return utcdate.AddTicks(parent.License.GetTimeMonitor().TimeRemaining.Ticks);
                }

                return parent.License.GetTimeMonitor().TimeLimit.AbsoluteDate;
            }
        }

        /// <summary>
        /// Same computation as TrialEnds, from the same time monitor.
        /// </summary>
        public DateTime SubscriptionEnds
        {
            get
            {
                if (parent.License.GetTimeMonitor().TimeLimit.TimeLimitType != TimeLimitType.DiscPerUpdate)
                {
                    var utcdate = DateTime.UtcNow;
                    return utcdate.AddTicks(parent.License.GetTimeMonitor().TimeRemaining.Ticks);
                }

                return parent.License.GetTimeMonitor().TimeLimit.AbsoluteDate;
            }
        }

        /// <summary>
        /// The type is upper-cased before matching, so "Enterprise" and "enterprise" both give
        /// Enterprise. Any text not listed falls back to Trial.
        /// </summary>
        public Editions Edition
        {
            get
            {
                switch (parent.License.Type.ToUpper())
                {
                    case "ARCHIVE":
                        return Editions.Archive;
                    case "ENTERPRISE":
                        return Editions.Enterprise;
                    case "ADVANCED":
                        return Editions.Advanced;
                    case "ADVANCED ONE":
                        return Editions.AdvancedOne;
                    case "STANDARD":
                        return Editions.Standard;
                    case "STANDARD ONE":
                        return Editions.StandardOne;
                    case "DEVELOPER":
                        return Editions.Developer;
                    case "TRIAL":
                        return Editions.Trial;
                    case "FREE":
                        return Editions.Free;
                    default:
                        return Editions.Trial;
                }
            }
        }

        #endregion

        #region License informations

        /// <summary>
        /// Returns -1 when the NBUSERS value is null or empty. Otherwise Convert.ToInt32 converts
        /// it: "25" gives 25, while "n/a" throws FormatException.
        /// </summary>
        public int NbUsers
        {
            get
            {
                if (!string.IsNullOrEmpty(parent.License.Values["NBUSERS"]))
                {
                    return Convert.ToInt32(parent.License.Values["NBUSERS"]);
                }
                return -1;
            }
        }

        /// <summary>
        /// Same pattern as NbUsers for NBREQUESTERS: -1 when the value is absent or empty.
        /// </summary>
        public int NbRequesters
        {
            get
            {
                if (!string.IsNullOrEmpty(parent.License.Values["NBREQUESTERS"]))
                {
                    return Convert.ToInt32(parent.License.Values["NBREQUESTERS"]);
                }
                return -1;
            }
        }

        /// <summary>
        /// Same pattern as NbUsers for NBADMINISTRATORS.
        /// </summary>
        public int NbAdministrators
        {
            get
            {
                if (!string.IsNullOrEmpty(parent.License.Values["NBADMINISTRATORS"]))
                {
                    return Convert.ToInt32(parent.License.Values["NBADMINISTRATORS"]);
                }
                return -1;
            }
        }

        #endregion

        #region Editions enum

        /// <summary>
        /// Developer is 0, the following eight members count up to Free at 8, and the unmarked
        /// names continue from 9. The trailing aliases reuse existing values, so EnterpriseEdition
        /// == Enterprise, and Enum.ToString on a shared value may return either name.
        /// </summary>
        public enum Editions
        {
            /// <summary>
            /// Each EnumLiteral text equals a case label in the Edition switch, so renaming one
            /// means changing the other too.
            /// </summary>
            [EnumLiteral("DEVELOPER")]
            Developer = 0,

            [EnumLiteral("TRIAL")]
            Trial,

            [EnumLiteral("STANDARD ONE")]
            StandardOne,

            [EnumLiteral("STANDARD")]
            Standard,

            [EnumLiteral("ADVANCED ONE")]
            AdvancedOne,

            [EnumLiteral("ADVANCED")]
            Advanced,

            [EnumLiteral("ENTERPRISE")]
            Enterprise,

            [EnumLiteral("ARCHIVE")]
            Archive,

            [EnumLiteral("FREE")]
            Free,

            // Editions the pages test for that no licence type above maps to.
            Academic, Basic, BasicDev, BasicToFull, BusinessStudio, Clients, CloudEnvironment, Collaboration, Corporate,
            CustomerContactCenter, CustomerEdition, Demo, Designer, Desktop, Distributed, EDITION_DOCFLOW, EDITION_ONE,
            EDITION_TWO_LICENSE, ED_PORTAL, ED_WFENG, EmbeddedWindows, EmbeddedWindows6, Essential, Expert, Express, Extended, Full, FullPerCPU,
            FullToBasic, HRAccelerator, HostedWorkflowEngineWebDistributed, InequalityReduction, Lite, Microsoft_Cloud, Multi,
            MultiSourceData, Network, Non_Repudiation, None, OEM_Substitution, Ocean, OnPremise, OnlyProcessView, Portal,
            PremiumOrDemo, Professional, ProfessionalEdition, Sqlite, Student, StudioStarter, Ultimate, Unlimited,
            WorkflowEngineWebDistributed, Workgroup, php, rest,

            // Other names the pages use for the editions above.
            ENTERPRISE = Enterprise, EDITION_ENTERPRISE = Enterprise, EnterpriseEdition = Enterprise, EDITION_ARCHIVE = Archive,
            Development = Developer, EDITION_DEVELOPMENT = Developer, EDITION_STANDART = Standard, EDITION_WFGENEN_FREE = Free,
            EvaluationEdition = Trial, DISTRIBUTED = Distributed
        }

        #endregion
    }
}
