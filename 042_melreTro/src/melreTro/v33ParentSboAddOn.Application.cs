using System;
using System.Collections;
using System.Windows.Forms;

namespace melreTro
{
  /// <summary>
  /// Start-up and teardown of the add-on: the tables, the DI connection, registered forms,
  /// filters, menus and the UI API event handlers.
  /// </summary>
  public abstract partial class v33ParentSboAddOn
  {
      #region Initialization

      /// <summary>
      /// Builds everything the add-on needs once the UI API is connected. It runs at start-up
      /// and again after the user changes company, once Unload has removed the previous set.
      /// </summary>
      private void InitializeApplication()
      {
          try
          {
              log.Debug("Creating form, report and variable tables");
              this.registeredForms = new Hashtable();
              this.registeredReports = new Hashtable();
              this.variableData = new Hashtable();
              this.m_SBOForms = new Hashtable();
              this.colFormsCurrentlyOpen = new ArrayList();

              // The DI company comes from the running client; without it nothing else can load.
              if (!this.ConnectToSBO())
              {
                  log.Fatal("Application is shutting down, " + productName + " could not connect to the DI API.");
                  this.m_SboApplication.StatusBar.SetText("Application is shutting down, " + productName + " could not connect to Business One.",
                                                            SAPbouiCOM.BoMessageTime.bmt_Medium,
                                                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                  this.StopAddOnProcess();
                  return;
              }

              if (!this.ValidateDatabase())
              {
                  log.Fatal("Application is shutting down, " + productName + " database could not be validated.");
                  this.m_SboApplication.StatusBar.SetText("Application is shutting down, " + productName + " database could not be validated.",
                                                            SAPbouiCOM.BoMessageTime.bmt_Medium,
                                                            SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                  this.StopAddOnProcess();
                  return;
              }

              log.Debug("Loading registered forms and reports");
              this.LoadRegisteredForms();
              this.RegisterExtensionForms();
              this.LoadRegisteredReports();

              // Filters are built from the registered forms, so they come after all of them.
              this.SetFilters();

              log.Debug("Loading menus");
              this.LoadMenuFromXML();
              this.LoadExtensionMenuFromXML();
              this.LoadReportsFromXML();

              log.Debug("Subscribing to application events");
              this.m_SboApplication.AppEvent += new SAPbouiCOM._IApplicationEvents_AppEventEventHandler(this.ApplicationEventHandler);
              this.m_SboApplication.MenuEvent += new SAPbouiCOM._IApplicationEvents_MenuEventEventHandler(this.Handle_SBO_MenuEvent);
              this.m_SboApplication.ItemEvent += new SAPbouiCOM._IApplicationEvents_ItemEventEventHandler(this.Handle_SBO_ItemEvent);
              this.m_SboApplication.RightClickEvent += new SAPbouiCOM._IApplicationEvents_RightClickEventEventHandler(this.Handle_SBO_RightClickEvent);
              this.m_SboApplication.FormDataEvent += new SAPbouiCOM._IApplicationEvents_FormDataEventEventHandler(this.Handle_SBO_FormData_Add_Event);
              this.m_SboApplication.FormDataEvent += new SAPbouiCOM._IApplicationEvents_FormDataEventEventHandler(this.Handle_SBO_FormData_Update_Event);
              this.m_SboApplication.FormDataEvent += new SAPbouiCOM._IApplicationEvents_FormDataEventEventHandler(this.Handle_SBO_FormData_Load_Event);

              this.m_SboApplication.StatusBar.SetText(productName + " Application initialized.",
                                                        SAPbouiCOM.BoMessageTime.bmt_Short,
                                                        SAPbouiCOM.BoStatusBarMessageType.smt_Success);
              log.Debug("Application initialized");
          }
          catch (Exception ex)
          {
              log.Error("InitializeApplication Exception - melreTro", ex);
              MessageBox.Show("There was a problem initializing the application.", "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
      }

      /// <summary>
      /// Removes the handlers InitializeApplication subscribed to the application's events.
      /// </summary>
      public void CleanupEvents()
      {
          log.Debug("Removing application events");
          if (this.m_SboApplication == null)
          {
              return;
          }

          this.m_SboApplication.AppEvent -= new SAPbouiCOM._IApplicationEvents_AppEventEventHandler(this.ApplicationEventHandler);
          this.m_SboApplication.MenuEvent -= new SAPbouiCOM._IApplicationEvents_MenuEventEventHandler(this.Handle_SBO_MenuEvent);
          this.m_SboApplication.ItemEvent -= new SAPbouiCOM._IApplicationEvents_ItemEventEventHandler(this.Handle_SBO_ItemEvent);
          this.m_SboApplication.RightClickEvent -= new SAPbouiCOM._IApplicationEvents_RightClickEventEventHandler(this.Handle_SBO_RightClickEvent);
          this.m_SboApplication.FormDataEvent -= new SAPbouiCOM._IApplicationEvents_FormDataEventEventHandler(this.Handle_SBO_FormData_Add_Event);
          this.m_SboApplication.FormDataEvent -= new SAPbouiCOM._IApplicationEvents_FormDataEventEventHandler(this.Handle_SBO_FormData_Update_Event);
          this.m_SboApplication.FormDataEvent -= new SAPbouiCOM._IApplicationEvents_FormDataEventEventHandler(this.Handle_SBO_FormData_Load_Event);
          log.Debug("Application events removed");
      }

      #endregion
  }
}
