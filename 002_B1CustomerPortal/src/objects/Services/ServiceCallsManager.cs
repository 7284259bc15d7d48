/*
 * Creates the current partner's service-call object by building its type name from ObjectsPath and
 * the partner name, then instantiating it by reflection.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core.UI;
using B1CustomerPortal.utility;
using log4net;
using DevExpress.Web;
using System.Web.UI;

namespace B1CustomerPortal.objects.Services
{
    #region ServiceCallsManager
    public class ServiceCallsManager: BaseServicesManager
    {
        protected override string UserControlName { get { return "ServiceCallEquipment.ascx"; } }

        public Dictionary<string, object> NewServiceCallParameters = new Dictionary<string, object>();

        public ServiceCall GetServiceCallInstance()
        {
            // Partner "X" gives "B1CustomerPortal.objects.X.XServiceCall", and no partner gives
            // "B1CustomerPortal.objects.ServiceCall".
            return (ServiceCall)Activator.CreateInstance(Type.GetType(string.Format("{0}.{1}{2}", ObjectsPath, StrategicPartnerName.Trim(), typeof(ServiceCall).Name)));
        }
    }
    #endregion
}   
