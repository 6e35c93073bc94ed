/*
 * Exception that records which BusinessRules value was broken; both constructors store it in
 * brokenRule, the rule property reads and writes that field, and getRuleIdentifier returns its
 * ToString text.
 */
using System;
namespace Selnotec.Workflow.Processes.Design {
    [Serializable()]
    public class BusinessRuleException : Exception {
        internal BusinessRules brokenRule;

        public BusinessRuleException(BusinessRules pRule) {
            brokenRule = pRule;
        }

        public BusinessRuleException(BusinessRules pRule, string pMessage) : base(pMessage) {
            rule = pRule;
        }

        public BusinessRules rule {
            get { 
                return brokenRule; 
            }
            set { 
                brokenRule = value;
            }
        }

        public string getRuleIdentifier() {
            return rule.ToString();
        }
    }
}
