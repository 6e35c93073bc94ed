using System.Text;
using System.ComponentModel.Design;
using System.ComponentModel;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.UltraChart.Resources;

namespace Infragistics.WebUI.UltraWebChart
{
    public class SecureImagePipeDesignerActionList : DesignerActionList
    {
        private SecureImagePipe _SecureImagePipe;
        private DesignerActionService _DesignerActionService;


        private DesignerActionService DesignerActionService
        {
            get { return _DesignerActionService; }
            set { _DesignerActionService = value; }
        }

        public SecureImagePipeDesignerActionList(SecureImagePipe component)
            : base(component)
        {
            this._SecureImagePipe = component;
            // GetService may give null here, since the result is taken with as.
            this.DesignerActionService = GetService(typeof(DesignerActionService)) as DesignerActionService;
        }

        #region DesignerActionList Members

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();
            actionItems.Add(new DesignerActionHeaderItem("Behavior"));
            
            // The first argument must match a public property of this class by name, because the
            // panel binds to it. Display name, category and description come from SR resources,
            // and both items share one category key.
            actionItems.Add(new DesignerActionPropertyItem(
                "ImageType", SR.GetString("SR_20053CLR2_25"), SR.GetString("SR_20053CLR2_10"), SR.GetString("SR_20053CLR2_27")));

            actionItems.Add(new DesignerActionPropertyItem(
                "PragmaNoCache", SR.GetString("SR_20053CLR2_26"), SR.GetString("SR_20053CLR2_10"), SR.GetString("SR_20053CLR2_28")));
            
            return actionItems;
        }

        #endregion

        public SupportedImageType ImageType
        {
            get
            {
                return _SecureImagePipe.ImageType;
            }
            set
            {
                // Setting the value through the PropertyDescriptor, rather than assigning it
                // directly, lets the designer see the change through its component change
                // notifications so that it is recorded and persisted.
                TypeDescriptor.GetProperties(_SecureImagePipe)["ImageType"].SetValue(_SecureImagePipe, value);
            }
        }

        public bool PragmaNoCache
        {
            get
            {
                return _SecureImagePipe.PragmaNoCache;
            }
            set
            {
                // Same descriptor route as ImageType.
                TypeDescriptor.GetProperties(_SecureImagePipe)["PragmaNoCache"].SetValue(_SecureImagePipe, value);
            }
        }

        
    }
}
