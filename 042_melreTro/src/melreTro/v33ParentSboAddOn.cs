/*
 * Base class for a SAP Business One add-on. The constructor looks up the Spring object
 * "v33BaseAddOn", starts log4net and connects to the UI API, then runs InitializeApplication and
 * LoadVariableDataFromDataBase; it stops the process when a step fails. An optional splash screen
 * runs on its own STA thread during this work. Registered forms, keyed "formType;assemblyName",
 * decide which event filters are set and which wrapper classes are created when a matching SBO
 * form loads. Live wrappers are kept in m_SBOForms, keyed "uniqueID;assemblyName", and every event
 * handler here dispatches to them. Other helpers create user-defined tables and fields, batch-load
 * form XML from disk and keep an optionally encrypted external database connection string in a
 * user table. SetContext must run before the constructor, and SetInstance before Unload or
 * GetRecordset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using Spring.Context;
using log4net;
using melreTro.Reports;


namespace melreTro
{
  public abstract partial class v33ParentSboAddOn : ISboAddOn
  {
      /// <summary>
      /// Suffix that GetFormDefinitions appends after it strips the requested name down to the text
      /// after its last dot.
      /// </summary>
      const string extension = ".srf";

      /// <summary>
      /// Static so that the static StartLogging and Unload can use it; it only writes through
      /// configured appenders once StartLogging has found the log4net file.
      /// </summary>
      protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Built and handed to SBO by SetFilters; oFilter below is reused there as a cursor over this
      /// set.
      /// </summary>
      private SAPbouiCOM.EventFilters oFilters;
      private SAPbouiCOM.EventFilter oFilter;

      protected SAPbouiCOM.Application m_SboApplication;
      protected SAPbobsCOM.Company m_SboCompany;
      protected string m_selectedLanguage;
      protected string m_StartUpPath;
      /// <summary>
      /// Prefix of every generated form UID in GetNewFormUID, followed by m_Name.
      /// </summary>
      protected string m_CompanyName = "evbera_";
      protected string m_Name;
      protected string m_AddOnHomePath;
      private string productName = "welnoTra";
      /// <summary>
      /// Maps "formType;assemblyName" to RegisteredForm. Handle_SBO_ItemEvent splits keys on ';'
      /// and compares the first part with the event's form type, so a form type must not contain
      /// ';'.
      /// </summary>
      Hashtable registeredForms;
      Hashtable registeredReports;
      Hashtable variableData;
      /// <summary>
      /// Maps "uniqueID;assemblyName" to a live v33ParentSboForm wrapper. Entries are added on form
      /// load and removed on form unload in Handle_SBO_ItemEvent; the handlers iterate a clone
      /// because the dispatched code may change this table.
      /// </summary>
      protected Hashtable m_SBOForms;
      /// <summary>
      /// Set to true only by ConnectToSBO after the DI API connects; Unload does nothing while it
      /// is false.
      /// </summary>
      protected bool m_Connected;
      protected IList colFormsCurrentlyOpen;
      protected bool m_EventsBlocked;
      /// <summary>
      /// Singleton read by Unload and GetRecordset; the constructor never assigns it, only
      /// SetInstance does.
      /// </summary>
      private static v33ParentSboAddOn theInstance;
      /// <summary>
      /// Handed to the frmConnect dialog by LaunchForm; GenerateConnectionString sets it before it
      /// starts the dialog thread.
      /// </summary>
      ConnectionType currentConnectType = ConnectionType.ExternalDatabase;
      /// <summary>
      /// Shared between GenerateConnectionString and the dialog thread in LaunchForm, which writes
      /// the entered value here; ConnectToUIAPI declares its own local of the same name and does
      /// not touch this field.
      /// </summary>
      string connectionString = string.Empty;

    #region Properties

      Hashtable managedTypes;
      /// <summary>
      /// Spring container set through SetContext; the constructor casts it to IObjectFactory, so it
      /// must be assigned first.
      /// </summary>
      public static Spring.Context.IApplicationContext context;
      /// <summary>
      /// Definition of the Spring object "v33BaseAddOn"; its property values supply
      /// debugConnection, AddOnID, logFileName and logFileDir.
      /// </summary>
      public static Spring.Objects.Factory.Config.IObjectDefinition BaseAddOn;
      public bool Connected
      {
          get { return m_Connected; }
      }

      public string FormName
      {
          get { return m_Name; }
      }

      public string HomePath
      {
          get { return m_AddOnHomePath; }
      }

      public SAPbouiCOM.Application SboApplication
      {
          get { return m_SboApplication; }
      }

      public SAPbobsCOM.Company SboCompany
      {
          get { return m_SboCompany; }
          set { m_SboCompany = value; }
      }

      public string SelectedLanguage
      {
          get { return m_selectedLanguage; }
          set { m_selectedLanguage = value; }
      }

      public Hashtable RegisteredForms
      {
          get { return registeredForms; }
      }

      public Hashtable RegisteredReports
      {
          get { return registeredReports; }
          set { registeredReports = value; }
      }

      public Hashtable SBOForms
      {
          get { return m_SBOForms; }
          set { m_SBOForms = value; }
      }

      public string StartupPath
      {
          get { return m_StartUpPath; }
      }

      public bool BlockEvents
      {
          get { return m_EventsBlocked; }
          set { m_EventsBlocked = value; }
      }

      public Hashtable VariableData
      {
          get { return variableData; }
          set { variableData = value; }
      }

      public string ProductName
      {
          get { return productName; }
          set { productName = value; }
      }
      /// <summary>
      /// Splash settings read by LaunchSplashScreen on the splash thread; assigned only when
      /// UseSplashScreen is true.
      /// </summary>
      private v33SplashScreen splashScreen;

      #endregion

      #region Abstract Methods

      /// <summary>
      /// Loads menu item form xml definitions from the .XML file and loads them into the application.
      /// </summary>
      protected abstract void LoadRegisteredForms();

      /// <summary>
      /// Checks to make sure if the needed User-Defined Fields exist always check to see if fields exist first then create them if they don't 
      /// exist, this really speeds up the systems loading time on client machines.
      /// </summary>
      /// <returns></returns>
      protected abstract bool ValidateDatabase();

      #endregion

    #region Constructors

      /// <summary>
      /// Runs none of the startup sequence: no Spring lookup, logging, connection or splash screen.
      /// </summary>
      public v33ParentSboAddOn()
      {
      }

      /// <summary>
      /// Constructor, accepts the startup path and the registered SBO forms
      /// object.
      /// </summary>
      /// <param name="StartUpPath">Path to start the application from</param>
      protected v33ParentSboAddOn(string StartUpPath, string prodName, v33SplashScreen sScreen)
      {
        // Startup order matters. Spring lookup, then logging, then the UI connection, then
        // InitializeApplication, then variable data, and last the splash thread is aborted.
        // sScreen is read before anything else, so it must not be null.
        Thread splashThread = null;

        // WinForms dialogs need a single-threaded apartment, so the splash gets its own STA
        // thread. It runs alongside the connection work below and blocks in ShowDialog until it is
        // aborted at the end.
        if(sScreen.UseSplashScreen)
        {
            this.splashScreen = sScreen;
            splashThread = new Thread(new ThreadStart(this.LaunchSplashScreen));
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.Start();
        }

        this.productName = prodName;
        // Must come before StartLogging and ConnectToUIAPI, since both read property values from
        // BaseAddOn.
        v33ParentSboAddOn.BaseAddOn = (Spring.Objects.Factory.Config.IObjectDefinition)((Spring.Objects.Factory.IObjectFactory) v33ParentSboAddOn.context).GetObject("v33BaseAddOn");

        // Logging is configured before the first log.Debug so that startup messages reach the
        // configured appenders; if the config file is absent, log4net stays unconfigured and these
        // calls write nothing.
        StartLogging();
        log.Debug("Logging started");
        this.m_StartUpPath = StartUpPath;
        this.managedTypes = new Hashtable();
        // Only the outcome of the UI API connection sets this to false; it then selects the
        // shutdown branch below and skips variable data loading.
        bool validateResult = true;

        log.Debug("Connect to UIAPI");
        if (!this.ConnectToUIAPI())
        {
            log.Error("v33ParentSboAddOn UI Connect(): Missing Parameters");
            MessageBox.Show("v33ParentSboAddOn UI Connect: Application cannot connect to SAP client.", "Application Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
            validateResult = false;
            // StopAddOnProcess calls Unload, asks WinForms to exit and kills the process when
            // Unload reports false.
            this.StopAddOnProcess();
        }
        else
        {
            log.Debug("Validating required Database.");
            m_SboApplication.StatusBar.SetText("Validating required Database.",SAPbouiCOM.BoMessageTime.bmt_Medium,SAPbouiCOM.BoStatusBarMessageType.smt_None);
        }

        log.Debug("Validate connection");

        // m_SboApplication is set only when the UI connection succeeded, so the status bar and
        // InitializeApplication are used only on this path.
        if(validateResult)
        {
            log.Debug("Database verified. Connecting to Business One");
            this.m_SboApplication.StatusBar.SetText("Database verified. Connecting to Business One ...",
                                                      SAPbouiCOM.BoMessageTime.bmt_Medium,
                                                      SAPbouiCOM.BoStatusBarMessageType.smt_Success);
            //Initialize UIAPI Items
            log.Debug("Initialize application");
            InitializeApplication();
        }
        else
        {
            log.Fatal("Application is shutting down," + productName + " Database connection failed.");
            m_SboApplication.StatusBar.SetText("Application is shutting down,"+productName+" Database connection failed.",SAPbouiCOM.BoMessageTime.bmt_Medium,SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
            this.StopAddOnProcess();
        }

        // The base LoadVariableDataFromDataBase returns true, so this shutdown path can only be
        // taken when a subclass overrides it.
        if (validateResult == true)
        {
            if (!this.LoadVariableDataFromDataBase())
            {
                log.Fatal("Application is shutting down, configuration data could not be loaded from database.");
                this.m_SboApplication.StatusBar.SetText("Application is shutting down, configuration data could not be loaded from database.",
                    SAPbouiCOM.BoMessageTime.bmt_Medium,
                    SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                this.StopAddOnProcess();
            }
        }
        // The splash dialog has no other close signal here, so its thread is aborted; that ends
        // ShowDialog on the splash thread.
        if(splashThread != null)
        {
            splashThread.Abort();
            splashThread = null;
        }
      }

      /// <summary>
      /// Sets up the instance to be a singleton.
      /// </summary>
      /// <param name="myApplication"></param>
      public static void SetInstance(v33ParentSboAddOn myApplication)
      {
          // The constructor does not call this; the instance must be registered here for Unload,
          // GetRecordset and GetInstance to see it.
          theInstance = myApplication;
      }

      public static void SetContext(Spring.Context.IApplicationContext context)
      {
          // Must be called before any instance is constructed, because the constructor resolves
          // "v33BaseAddOn" from this context.
          v33ParentSboAddOn.context = context;
      }

      public static v33ParentSboAddOn GetInstance()
      {
          // Returns null until SetInstance has been called.
          return theInstance;
      }

      /// <summary>
      /// Disconnect and clean up.
      /// </summary>
      public static bool Unload()
      {
          // Returns false when no instance is registered, when it is not connected, or when a step
          // throws. StopAddOnProcess and the shutdown events treat false as the signal to kill the
          // process.
          bool isUnloaded = false;
          try
          {
              log.Debug("Attempting to Unload the AddOn.");
              if ((theInstance != null) && (theInstance.Connected))
              {
                  // Teardown order: events, then menus, then the form wrapper table, then the
                  // company reference. RemoveMenusFromApp is a no-op unless a subclass overrides
                  // it.
                  theInstance.CleanupEvents();
                  theInstance.RemoveMenusFromApp();

                  if (theInstance.SBOForms != null)
                  {
                      theInstance.SBOForms.Clear();
                  }

                  // Also stops the shutdown handlers from running a second time, because they test
                  // m_SboCompany for null before calling Unload.
                  theInstance.SboCompany = null;
                  isUnloaded = true;
                  log.Debug("AddOn Unloaded");
              }
          }
          catch (Exception ex)
          {
              log.Error("Unload Exception - melreTro", ex);
              MessageBox.Show("There was a problem unloading the application.", "Application Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
              isUnloaded = false;
          }
          return isUnloaded;
      }


      /// <summary>
      /// Shuts the add-on down. Application.Exit only asks the message loops to close and returns.
      /// When Unload reported false, Process.Kill ends the process at once, so the final log line
      /// is reached only when unloading succeeded.
      /// </summary>
      private void StopAddOnProcess()
      {
          try
          {
              log.Debug("Attempting to stop the AddOn");
              bool isUnloaded = Unload();

              GC.Collect();
              Application.Exit();

              if(isUnloaded == false)
              {
                  //Manual Kill, Application did not close properly.
                  System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();
                  if (proc != null)
                  {
                      proc.Kill();
                  }
              }

              log.Debug("AddOn Unloaded");
          }
          catch (Exception ex)
          {
              log.Error("StopAddOnProcess Exception - melreTro", ex);
              MessageBox.Show("Could not stop running application. Please shut down manually.", "Application Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
          }
      }

      /// <summary>
      /// Limits the events SBO sends to this add-on. Each event type a registered form lists gets
      /// one filter, which holds the form types that registered it. For example, forms "139" and
      /// "140" that both list et_ITEM_PRESSED share one filter holding both types.
      /// </summary>
      private void SetFilters()
      {
          try
          {
              // With no registered forms this throws, and the catch below logs the error and shows
              // a message; no filter is then sent to SBO.
              if(this.registeredForms.Count == 0)
              {
                  throw new NoRegisteredFormsException("No registered forms found. Application will run slowly without registered forms.");
              }

              log.Debug("Creating Event Filters");

              //Create Event Filters
              oFilters = (SAPbouiCOM.EventFilters)new SAPbouiCOM.EventFilters();

              //Has to have the Menu option in the filters
              oFilter = oFilters.Add(SAPbouiCOM.BoEventTypes.et_MENU_CLICK);


              foreach (RegisteredForm registeredForm in registeredForms.Values)
              {
                  foreach(SAPbouiCOM.BoEventTypes eventType in registeredForm.EventTypes)
                  {
                      //Check for existing filter types
                      bool filterExists = false;


                      // Linear scan for a filter that already covers this event type, so each
                      // event type gets at most one filter.
                      for(int i=0; i < oFilters.Count; i++)
                      {
                          oFilter = oFilters.Item(i);
                          if(eventType == oFilter.EventType)
                          {
                              //Make sure sub filter doesn't exist before adding.
                              bool subFilterExists = false;

                              // Skips a form type that is already attached to the filter, so two
                              // registrations of the same form type from different assemblies do
                              // not add it twice.
                              for(int j=0; j < oFilter.Count; j++)
                              {
                                  if (oFilter.Item(j).StringValue == registeredForm.FormType)
                                  {
                                      subFilterExists = true;
                                      break;
                                  }
                              }

                              if (!subFilterExists)
                              {
                                  oFilter.AddEx(registeredForm.FormType.ToString());
                              }
                              filterExists = true;
                              break;
                          }
                      }

                      // No filter for this event type was found, so one is created with this form
                      // as its first entry.
                      if (!filterExists)
                      {
                          oFilter = oFilters.Add(eventType);
                          oFilter.AddEx(registeredForm.FormType.ToString());
                      }
                  }
              }

              // Nothing reaches SBO until this call, which installs the whole filter set at once.
              this.m_SboApplication.SetFilter(oFilters);
              log.Debug("Event Filters Created.");
          }
          catch (Exception ex)
          {
              log.Error("SetFilters Exception - melreTro", ex);
              MessageBox.Show("There was a problem setting the application event filters.", "Application Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
          }
      }
      #endregion

      #region Methods

      /// <summary>
      /// Connect application to SBO (melreTro object must already be populated).
      /// </summary>
      private bool ConnectToSBO()
      {
          // Sets m_Connected to true, and is the only code here that does. m_SboApplication must
          // already be set by ConnectToUIAPI, since ConnectToDIAPI takes the DI company from it.
          if (this.ConnectToDIAPI())
          {
              m_Connected = true;
              string status = string.Empty;

              status = productName + " Application connected.";
              this.m_SboApplication.StatusBar.SetText(status,SAPbouiCOM.BoMessageTime.bmt_Medium,SAPbouiCOM.BoStatusBarMessageType.smt_Success);

              log.Debug("Connected to SAP Business One.");
              return true;
          }
          else
          {
              log.Debug("Unable to connect to the DIAPI.");
              return false;
          }
      }

      /// <summary>
      /// Connect this application to the UIAPI.
      /// </summary>
      private bool ConnectToUIAPI()
      {
          // Returns false on any failure instead of throwing. m_SboApplication stays null unless
          // every step up to GetApplication succeeds.
          try
          {
              log.Debug("Attempting to connect to the UIAPI.");
              SAPbouiCOM.SboGuiApi sboGuiApi;
              string connectionString = string.Empty;

              sboGuiApi = new SAPbouiCOM.SboGuiApi();

              log.Debug("Params Passed: " + System.Environment.GetCommandLineArgs().ToString());

              // GetCommandLineArgs()[0] is the program itself. With no further argument the Spring
              // "debugConnection" value is used; otherwise the first real argument is taken, e.g.
              // "addon.exe X" has Length 2 and uses "X".
              if (System.Environment.GetCommandLineArgs().Length <= 1)
              {
                  connectionString = v33ParentSboAddOn.BaseAddOn.PropertyValues.GetPropertyValue("debugConnection").Value.ToString().Trim();
              }
              else
              {
                  //Connect to SBO.
                  connectionString = System.Environment.GetCommandLineArgs().GetValue(1).ToString();
              }

              log.Debug("Connection string received.");
              // Connect runs before the add-on identifier is set, so the identifier only applies
              // to the session opened here.
              sboGuiApi.Connect(connectionString);

              // A failure while reading AddOnID fails the whole connection even though Connect
              // already succeeded; an empty AddOnID leaves the identifier unset.
              try
              {
                  string addonID = v33ParentSboAddOn.BaseAddOn.PropertyValues.GetPropertyValue("AddOnID").Value.ToString().Trim();
                  if (addonID.Length > 0)
                  {
                      sboGuiApi.AddonIdentifier = addonID;
                  }

                  log.Debug("Connected to the UIAPI.");
              }
              catch (Exception ex)
              {
                  log.Error("ConnectToUIAPI(): Connect Error[Error Mess=" + ex + "]");
                  return false; ;
              }

              //Get an instance of the SBO Application Object.
              this.m_SboApplication = sboGuiApi.GetApplication(-1);
              this.m_SboApplication.StatusBar.SetText("Connected to Business One (UI).",SAPbouiCOM.BoMessageTime.bmt_Medium,SAPbouiCOM.BoStatusBarMessageType.smt_Success);
              return true;
          }
          catch (Exception ex)
          {
              log.Error("ConnectToUIAPI(): Connect Error[Error Mess=" + ex + "]");
              return false;
          }
      }


      /// <summary>
      /// Connect to the SAP DIAPI.
      /// </summary>
      /// <returns></returns>
      private bool ConnectToDIAPI()
      {
          // Takes the company object already logged in by the UI session through GetDICompany, so
          // no separate DI login is made; its Connected flag decides the result.
          try
          {
              log.Debug("Attempting to connect to the DIAPI.");

              //Connect to SBO.
              this.m_EventsBlocked = true;
              this.m_SboCompany = new SAPbobsCOM.Company();
              this.m_SboCompany = (SAPbobsCOM.Company)this.m_SboApplication.Company.GetDICompany();

              if(this.m_SboCompany.Connected)
              {
                  this.m_SboApplication.StatusBar.SetText("Connected to Business One (DI).",SAPbouiCOM.BoMessageTime.bmt_Medium,SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                  log.Debug("Connected to the DIAPI.");
                  this.m_EventsBlocked = false;
                  return true;
              }
              else
              {
                  this.m_SboApplication.StatusBar.SetText("Connected failed to Business One (DI).", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                  log.Debug("Connection failed to the DIAPI.");
                  this.m_EventsBlocked = false;
                  return false;
              }
          }
          catch (Exception ex)
          {
              log.Error("ConnectToDIAPI(): Connect Error[Error Mess=" + ex + "]");
              return false;
          }
      }

      /// <summary>
      /// Generates the required valid database connect string
      /// </summary>
      /// <returns></returns>
      public string GenerateConnectionString(ConnectionType myType, string userTable, string retreivalQuery, string valueColumn, string udtKey, bool storeEncrypted, byte[] encPassKey, byte[] encInitVector)
      {
          //Retreive the current connection string from UDT
          this.connectionString = RetreiveConnectionStringFromUDT(retreivalQuery, valueColumn);

          if (this.connectionString.Length == 0)
          {
              // The user is told before the dialog appears that only an administrator should fill
              // it in; the dialog then opens on its own thread.
              m_SboApplication.MessageBox("Please initialize integration database connection. System administrator only!", 1, "OK", "", "");

              log.Debug("Generating Connection String");

              m_SboApplication.StatusBar.SetText("Loading integration database form...", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_None);
              this.currentConnectType = myType;

              // frmConnect runs on a new STA thread, and Join blocks the calling thread until the
              // dialog closes, so the field read below already holds the dialog's result.
              Thread thread = new Thread(this.LaunchForm);
              thread.SetApartmentState(ApartmentState.STA);

              thread.Start();
              thread.Join();

              if (this.connectionString.Length > 0)
              {
                  log.Debug("Update UDT with encrypted value");
                  // After this line the field holds the stored form of the value, which may be
                  // encrypted, so the same decryption below serves both a stored value and one
                  // that was just entered.
                  this.connectionString = storeEncrypted ? EncryptConnectionString(this.connectionString, encPassKey, encInitVector) : this.connectionString;
                  UpdateConnectionStringInUDT(this.connectionString, userTable, valueColumn, udtKey);
                  log.Debug("Updated Connection String");
                  m_SboApplication.MessageBox("Connection string successfully saved!", 1, "OK", "", "");
              }
              else
              {
                  m_SboApplication.MessageBox("Connection string could not be saved!", 1, "OK", "", "");
                  log.Debug("Connection String was empty");
              }
          }

          //Parse string value to ensure correct eval
          if (this.connectionString.Length > 0)
          {
              // passKey and initVector must be the ones used when the value was stored;
              // GenerateConnectionString passes the same arrays to both directions.
              this.connectionString = storeEncrypted ? DecryptConnectionString(this.connectionString, encPassKey, encInitVector) : this.connectionString;
              if (myType == ConnectionType.BusinessOne)
              {
                  // Only BusinessOne callers get the rewritten string; other types receive the
                  // decrypted value unchanged.
                  this.connectionString = GenerateBusinessOneConnectionString(this.connectionString);
                  log.Debug("B1 configured connection string requested.");
              }

              log.Debug("Return configured connection string.");
          }


          // The result also stays in the connectionString field.
          return this.connectionString;
      }

      /// <summary>
      /// Generates a Business One supported connection string from EDB
      /// </summary>
      /// <param name="externalDBConnect"></param>
      private string GenerateBusinessOneConnectionString(string externalDBConnect)
      {
          // Rebuilds a connection string for the current company database from "server", "user id"
          // and "password" in the input. Keys must match exactly, and a missing key throws
          // KeyNotFoundException from the dictionary indexer.
          if (externalDBConnect.Length == 0)
          {
              throw new Exception("External Database connection cannot be empty.(" + externalDBConnect + ")");
          }

          string returnString = string.Empty;
          Dictionary<string, string> queryValues = GetQueryStringParameters(externalDBConnect);
          string userId = queryValues["user id"];
          string pass = queryValues["password"];
          string server = queryValues["server"];

          // "server=S1;user id=;password=p" gives userId "" and so produces
          // "server=S1;database=<CompanyDB>;trusted_connection=yes;MultipleActiveResultSets=True;".
          // Credentials are kept only when both parts are non-empty.
          if (userId.Length == 0 || pass.Length == 0)
          {
              // The database name always comes from SboCompany.CompanyDB, never from the input
              // string, so any database given there is dropped.
              returnString = "server=" + server + ";database=" + this.SboCompany.CompanyDB + ";trusted_connection=yes;MultipleActiveResultSets=True;";
          }
          else
          {
              returnString = "server=" + server + ";database=" + this.SboCompany.CompanyDB + ";user id=" + userId + ";password=" + pass + ";MultipleActiveResultSets=True;";
          }

          return returnString;
      }

      /// <summary>
      /// Retreives a dictonary instance of parameters stored in a query string
      /// </summary>
      /// <param name="stringVal"></param>
      /// <returns></returns>
      private Dictionary<string, string> GetQueryStringParameters(string stringVal)
      {
          // Splits on ';' and then '='. Pieces without '=' (including the empty piece after a
          // trailing ';') are dropped. The first occurrence of a key wins. Text after a second '='
          // is lost: "password=a=b" stores "a". Keys keep their case and spacing, so "Server"
          // would not match a lookup for "server".
          Dictionary<string, string> queryValues = new Dictionary<string, string>();

          foreach (string str in stringVal.Split(';'))
          {
              string[] valueArray = str.Split('=');
              if (valueArray.Length > 1)
              {
                  if (!(queryValues.ContainsKey(valueArray[0])))
                  {
                      queryValues.Add(valueArray[0], valueArray[1]);
                  }
              }
          }
          return queryValues;
      }

      /// <summary>
      /// Retreives the connection string stored in the UDT
      /// </summary>
      /// <param name="query"></param>
      /// <param name="valueColumn"></param>
      /// <returns></returns>
      private string RetreiveConnectionStringFromUDT(string query, string valueColumn)
      {
          // Runs the caller's query and returns the trimmed valueColumn of the first row, or the
          // empty string when there are no rows. An unknown column name makes Fields.Item throw.
          SAPbobsCOM.Recordset recordSet = (SAPbobsCOM.Recordset)this.SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

          recordSet.DoQuery(query);

          if (recordSet.RecordCount > 0)
          {
              recordSet.MoveFirst();
              log.Debug("RetreiveConnectionStringFromUDT Value Found");
              string valueString = recordSet.Fields.Item(valueColumn).Value.ToString();
              return valueString.Trim();
          }
          else
          {
              log.Debug("RetreiveConnectionStringFromUDT No Value Found");
              return string.Empty;
          }
      }

      /// <summary>
      /// Updates the conenction string in the UDT
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="UDT"></param>
      /// <param name="valueColumn"></param>
      /// <param name="udtKey"></param>
      private void UpdateConnectionStringInUDT(string connection, string UDT, string valueColumn, string udtKey)
      {
          // Creates or overwrites the row whose key is udtKey: GetByKey decides between Update and
          // Add. Code and Name are both set to udtKey so a new row gets the same key that GetByKey
          // later looks up.
          bool update = false;

          log.Debug("UpdateConnectionStringInUDT start");

          SAPbobsCOM.UserTable myTable = this.SboCompany.UserTables.Item(UDT);

          if (myTable.GetByKey(udtKey))
          {
              update = true;
          }

          myTable.Code = udtKey;
          myTable.Name = udtKey;
          myTable.UserFields.Fields.Item(valueColumn).Value = connection;

          if (update)
          {
              myTable.Update();

              log.Debug("UpdateConnectionStringInUDT update connection string");
          }
          else
          {
              myTable.Add();

              log.Debug("UpdateConnectionStringInUDT add new connection string");
          }

          
      }

      /// <summary>
      /// Launches the external database configuration form
      /// </summary>
      private void LaunchForm()
      {
          // Runs on the STA thread started by GenerateConnectionString. ShowDialog blocks until
          // the dialog closes, after which its ConnectionString is copied into the shared field
          // that the caller reads after Join.
          frmConnect myForm = new frmConnect(m_SboCompany, currentConnectType);
          myForm.TopMost = true;
          myForm.Activate();
          myForm.Focus();
          myForm.ShowDialog();

          this.connectionString = myForm.ConnectionString;
      }

      /// <summary>
      /// Encrypts the connection string
      /// </summary>
      /// <param name="plainText"></param>
      /// <param name="passKey"></param>
      /// <param name="initVector"></param>
      /// <returns></returns>
      protected string EncryptConnectionString(string plainText, byte[] passKey, byte[] initVector)
      {        
          // Delegates to Cryptex.Encrypt; GenerateConnectionString stores its result in the user
          // table.
          return Cryptex.Encrypt(plainText, passKey, initVector);
      }

      /// <summary>
      /// Decrypts the connection string
      /// </summary>
      /// <param name="encryptedValue"></param>
      /// <param name="passKey"></param>
      /// <param name="initVector"></param>
      /// <returns></returns>
      protected string DecryptConnectionString(string encryptedValue, byte[] passKey, byte[] initVector)
      {       
          // Delegates to Cryptex.Decrypt with the key and vector given by
          // GenerateConnectionString.
          return Cryptex.Decrypt(encryptedValue, passKey, initVector);
      }

      /// <summary>
      ///  Adds resgistered forms to their dictionary.
      /// </summary>
      /// <param name="form">The registered form class.</param>
      public void AppendRegisteredForm(RegisteredForm form)
      {
          // A second registration with the same form type and assembly is ignored, so the first
          // one is kept. The same form type from two assemblies gives two entries, and both are
          // dispatched by Handle_SBO_ItemEvent.
          if(!this.registeredForms.ContainsKey(form.FormType + ";" + form.AssemblyName))
          {
              registeredForms.Add(form.FormType + ";" + form.AssemblyName, form);
          }
      }

      /// <summary>
      ///  Adds resgistered forms to their dictionary.
      /// </summary>
      public RegisteredForm AppendRegisteredForm(string formType, string formName, string className, string assemblyName)
      {
          // Returns the existing entry for a known key, so RegisterExtensionForms changes the
          // event types of the form already registered instead of replacing it.
          if(this.registeredForms.ContainsKey(formType + ";" + assemblyName))
          {
              return (RegisteredForm) this.registeredForms[formType + ";" + assemblyName];
          }
          else
          {
              RegisteredForm form = new RegisteredForm(formType, formName, className, assemblyName);
              this.AppendRegisteredForm(form);
              return form;
          }
      }

      /// <summary>
      /// Loads menu item form xml definitions from the MenuItems.XML file and loads
      /// them into the application.
      /// </summary>
      protected virtual void LoadMenuFromXML()
      {
          // Do nothing, use functionality on derived class.
      }

      /// <summary>
      /// Removes menus from the application.
      /// </summary>
      protected virtual void RemoveMenusFromApp()
      {
          // Do nothing, use functionality on derived class.
      }

      /// <summary>
      /// Add the report to the application.
      /// </summary>
      /// <param name="report">The registered report class.</param>
      public void AppendRegisteredReport(melreTro.Reports.RegisteredReport report)
      {
          // Hashtable.Add throws ArgumentException on a repeated MenuUID, unlike form
          // registration, which skips duplicates; registeredReports must be assigned through
          // RegisteredReports first.
          this.registeredReports.Add(report.MenuUID, report);
      }

      /// <summary>
      /// Add the report to the application.
      /// </summary>
      public melreTro.Reports.RegisteredReport AppendRegisteredReport(string menuID, string formName, string className, string assemblyName)
      {
          melreTro.Reports.RegisteredReport report = new melreTro.Reports.RegisteredReport(menuID, formName, className, assemblyName);
          this.AppendRegisteredReport(report);
          return report;
      }

      /// <summary>
      /// Add all the reports to the application.
      /// </summary>
      protected virtual void LoadRegisteredReports()
      {
          // Do nothing, use functionality on derived class.
      }

      /// <summary>
      /// Loads Report Chooser entries from XML and adds them to the application.
      /// </summary>
      protected virtual void LoadReportsFromXML()
      {
          // Do nothing, use functionality on derived class.
      }

      /// <summary>
      /// Removes reports addins from the application.
      /// </summary>
      protected virtual void RemoveReportsFromApp()
      {
          // Do nothing, use functionality on derived class.
      }

      /// <summary>
      /// Load the variable data.
      /// </summary>
      /// <returns>True if successful, false otherwise.</returns>
      protected virtual bool LoadVariableDataFromDataBase()
      {
          // Do nothing, use functionality on derived class.
          return true;
      }

      /// <summary>
      /// Reads all entries in the ExtensionForms.xml file and loads the forms
      /// into the application.
      /// </summary>
      protected void RegisterExtensionForms()
      {
          // Reads <StartUpPath>\Extensions\ExtensionForms.xml and returns when the file is absent.
          // Each Extension loads its AssemblyFile; each FormExtension with action "add" is
          // registered and takes its EventsToRegister/Event entries, and one with action "remove"
          // drops its key. Any other action is ignored, and a missing attribute makes
          // Attributes[...] return null and throw.
          XmlDocument MyXMLDocument = null;
          MyXMLDocument = new XmlDocument();

          string fileName = null;
          fileName = this.m_StartUpPath + "\\Extensions\\";
          fileName += "ExtensionForms.xml";

          if (!File.Exists(fileName))
            return;

          MyXMLDocument.Load(fileName);
          RegisteredForm registeredForm = null;

          foreach (XmlNode xExtension in MyXMLDocument.SelectNodes("//ExtensionForms/Extension"))
          {
            // Loads the .dll file into the application
            System.Reflection.Assembly.LoadFrom(xExtension.Attributes["AssemblyFile"].Value);

            foreach (XmlNode xForm in xExtension.SelectNodes("FormExtension"))
            {
              string extID = "";
              string extName = "";
              string extClass = "";
              string extAssembly = "";
              string action = "";

              extID = xForm.Attributes["formType"].Value;
              extName = xForm.Attributes["formName"].Value;
              extClass = xForm.Attributes["className"].Value;
              extAssembly = xForm.Attributes["assemblyName"].Value;
              action = xForm.Attributes["action"].Value;

              if(action == "add")
              {
                  // Returns the existing RegisteredForm when the key is already known, so event
                  // types below are merged into it.
                  registeredForm = this.AppendRegisteredForm(extID, extName, extClass, extAssembly);

                  // Only used once for certain AddOnFormTypes.
                  if(registeredForm.FormType == "169")
                  {
                      Type actType = System.Type.GetType(registeredForm.ClassName);
                      // Activator.CreateInstance(assemblyName, typeName) returns an ObjectHandle;
                      // Unwrap gives the object, which must derive from v33ParentSboForm or the
                      // cast throws.
                      v33ParentSboForm registryOptionsForm = (v33ParentSboForm)System.Activator.CreateInstance(registeredForm.AssemblyName, registeredForm.ClassName).Unwrap();
                      registryOptionsForm.InitializeObject(this, this.SboApplication.Forms.GetForm("169",-1).UniqueID);
                      this.m_SBOForms.Add(registryOptionsForm.UniqueID + ";" + registeredForm.AssemblyName,registryOptionsForm);
                  }
                  else
                  {
                      foreach (XmlNode xEvent in xForm.SelectNodes("EventsToRegister/Event"))
                      {
                          // Event entries with an empty value are skipped; other values must be
                          // integers, or Convert.ToInt32 throws, and are cast to BoEventTypes.
                          if(xEvent.Attributes["value"].Value !=string.Empty)
                          {
                              if(xEvent.Attributes["action"].Value == "add")
                              {
                                  registeredForm.AddEventType((SAPbouiCOM.BoEventTypes)Convert.ToInt32(xEvent.Attributes["value"].Value));
                              }
                              else if(xEvent.Attributes["action"].Value == "remove")
                              {
                                  registeredForm.RemoveEventType((SAPbouiCOM.BoEventTypes) Convert.ToInt32(xEvent.Attributes["value"].Value));
                              }
                          }
                      }
                  }
              }
              else if(action == "remove")
              {
                  // Removing a key that is not present leaves the Hashtable unchanged.
                  this.RegisteredForms.Remove(extID + ";" + extAssembly);
              }
            }
          }
      }

      /// <summary>
      /// Reads all entries in the ExtensionForms.xml file and loads their menu
      /// entries into the application.
      /// </summary>
      protected void LoadExtensionMenuFromXML()
      {
        // Reads the same ExtensionForms.xml as RegisterExtensionForms. For each Extension that has
        // a MenuExtension child, the child's inner XML is sent to SBO as a batch of actions, so it
        // must itself be a complete batch document.
        XmlDocument MyXMLDocument = null;
        MyXMLDocument = new XmlDocument();

        string fileName = null;
        fileName = this.m_StartUpPath + "\\Extensions\\";
        fileName += "ExtensionForms.xml";

        if (!File.Exists(fileName))
          return;

        MyXMLDocument.Load(fileName);

        foreach (XmlNode xExtension in MyXMLDocument.SelectNodes("//ExtensionForms/Extension"))
        {
          // Loads the .dll file into the application
          System.Reflection.Assembly.LoadFrom(xExtension.Attributes["AssemblyFile"].Value);

          XmlNode menuNode = xExtension.SelectSingleNode("MenuExtension");
          if (menuNode != null)
          {
              string path = menuNode.InnerXml;
              // LoadBatchActions takes the XML by ref; the result of GetLastBatchResults is not
              // read.
              SboApplication.LoadBatchActions(ref path);
              SboApplication.GetLastBatchResults();
          }
        }
      }

      #endregion

      #region Event Handlers

      /// <summary>
      /// Handles the SBO Application level events.
      /// </summary>
      /// <param name="EventType">The Application event type</param>
      private void ApplicationEventHandler(SAPbouiCOM.BoAppEventTypes EventType)
      {
          // Handles SBO application events. Shutdown and server termination run the same steps as
          // StopAddOnProcess, but only while m_SboCompany is set. Company change unloads and calls
          // InitializeApplication again. Language change is only logged. A forced collection
          // follows every event.
          log.Debug("Application event handler");
          try
          {
              log.Debug(string.Format("EventType: {0}", EventType.ToString()));
              switch (EventType)
              {
                  case SAPbouiCOM.BoAppEventTypes.aet_ShutDown:
                      try
                      {
                          log.Debug("AppEvent[aet_Shutdown]");
                          // Unload sets SboCompany to null, so a second shutdown or termination
                          // event finds it null and does nothing.
                          if (this.m_SboCompany != null)
                          {
                              bool isUnloaded = Unload();
                              Application.Exit();

                              GC.Collect();

                              if(isUnloaded == false)
                              {
                                  System.Diagnostics.Process proc =
                                      System.Diagnostics.Process.GetCurrentProcess();

                                    if (proc != null)
                                    {
                                        proc.Kill();
                                    }
                              }
                          }
                      }
                      catch (Exception ex)
                      {
                          log.Error("Exception handling AppEvent[aet_Shutdown]", ex);
                          MessageBox.Show("There was a problem handling the shutdown event from SBO.", "Application Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                      }
                      break;

                  // After Unload, m_Connected stays as it was; InitializeApplication is called
                  // even when no company was set.
                  case SAPbouiCOM.BoAppEventTypes.aet_CompanyChanged:
                      log.Debug("AppEvent[aet_CompanyChanged]");
                      try
                      {
                          log.Debug("AppEvent[aet_CompanyChanged]");
                          if (this.m_SboCompany != null)
                          {
                              Unload();
                          }

                          InitializeApplication();
                      }
                      catch (Exception ex)
                      {
                          log.Error("Exception handling AppEvent[aet_CompanyChanged]", ex);
                          MessageBox.Show("There was a problem handling the company change event from SBO.", "Application Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                      }
                      break;

                  case SAPbouiCOM.BoAppEventTypes.aet_ServerTerminition:
                      try
                      {
                          log.Debug("AppEvent[aet_ServerTerminition]");
                          if (this.m_SboCompany != null)
                          {
                              bool isUnloaded = Unload();
                              Application.Exit();

                              GC.Collect();

                              if(isUnloaded == false)
                              {
                                  System.Diagnostics.Process proc =
                                      System.Diagnostics.Process.GetCurrentProcess();

                                  if (proc != null)
                                  {
                                    proc.Kill();
                                  }
                              }
                          }
                      }
                      catch (Exception ex)
                      {
                          log.Error("Exception handling AppEvent[aet_ServerTerminition]", ex);
                          MessageBox.Show("There was a problem handling the server termination event from SBO.", "Application Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                      }
                      break;

                  case SAPbouiCOM.BoAppEventTypes.aet_LanguageChanged:
                      log.Debug("AppEvent[aet_LanguageChanged]");
                      break;
              }

              //Garbage collector clean up untracked memory
              GC.Collect();
              //suspend the current thread until it received the finalize event.
              GC.WaitForPendingFinalizers();
          }
          catch (Exception ex)
          {
              log.Error("Exception handling ApplicationEvent[EventType=" + EventType + "]", ex);
              MessageBox.Show("There was a problem handling an application event from SBO.", "Application Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
              GC.Collect();
              GC.WaitForPendingFinalizers();
          }
      }


    /// <summary>
    /// Dispatches menu events. The After phase reaches every wrapper whose SBO form type is 169 or
    /// 198, and only the active form's wrapper for other types; the Before phase reaches only the
    /// active form's wrapper. Wrappers share one BubbleEvent, so a later handler sees, and can
    /// overwrite, what an earlier one set.
    /// </summary>
    private void Handle_SBO_MenuEvent(ref SAPbouiCOM.MenuEvent pVal, out bool BubbleEvent)
    {
      BubbleEvent = true;
      try
      {
        Hashtable TmpSBOForms;
        // Iterates a clone because a handler may add or remove wrappers, which would make an
        // enumerator over m_SBOForms itself throw InvalidOperationException.
        TmpSBOForms = (Hashtable)this.m_SBOForms.Clone();

        if (pVal.BeforeAction == false)
        {
            foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
            {
                //if menu is in the list of forms always add
                if (sboForm.SboForm.TypeEx == "169" || sboForm.SboForm.TypeEx == "198") //Preferences or Reports
                {
                    sboForm.HANDLE_MENU_EVENT_AFTER(ref pVal, ref BubbleEvent);
                }
                else
                {
                    try
                    {
                        if (sboForm.UniqueID == this.SboApplication.Forms.ActiveForm.UniqueID)
                        {
                            sboForm.HANDLE_MENU_EVENT_AFTER(ref pVal, ref BubbleEvent);
                        }
                    }
                    catch(Exception ex)
                    {
                        log.Debug("Temp error handling added to resolve conflict with Fiori dashboard.");
                        log.Error(ex);
                    }
                }
            }
        }
        else
        {
            foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
            {
                try
                {
                    if (sboForm.UniqueID == this.SboApplication.Forms.ActiveForm.UniqueID)
                    {
                        sboForm.HANDLE_MENU_EVENT_BEFORE(ref pVal, ref BubbleEvent);
                    }
                }
                catch(Exception ex)
                {
                    log.Debug("Temp error handling added to resolve conflict with Fiori dashboard.");
                    log.Error(ex);
                }
            }
        }

        //GarbageCollector clean up untracked memory.
        GC.Collect();
        //suspend the current thread until it received the finalize event.
        GC.WaitForPendingFinalizers();
      }
      catch(Exception ex)
      {
        log.Error("Exception handling Handle_SBO_MenuEvent[MenuUID=" + pVal.MenuUID + "]", ex);
        m_SboApplication.MessageBox("There was a problem handling an menu event from SBO.", 1, "&Ok", "", "");
      }
    }

    /// <summary>
    /// Forwards FORM_DATA_ADD to every wrapper whose UniqueID equals the event's FormUID; the same
    /// form registered from two assemblies therefore gets two calls. Other event types are ignored
    /// here, and BubbleEvent stays true.
    /// </summary>
    private void Handle_SBO_FormData_Add_Event(ref SAPbouiCOM.BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
    {
      BubbleEvent = true;

      if(BusinessObjectInfo.EventType == SAPbouiCOM.BoEventTypes.et_FORM_DATA_ADD)
      {
        try
        {
            Hashtable TmpSBOForms;
            TmpSBOForms = (Hashtable)this.m_SBOForms.Clone();

          if (BusinessObjectInfo.BeforeAction == false)
          {
            foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
            {
                if (sboForm.UniqueID == BusinessObjectInfo.FormUID)
                {
                    sboForm.HANDLE_FORMDATA_ADD_EVENT_AFTER(ref BusinessObjectInfo, ref BubbleEvent);
                }
            }
          }
          else //BusinessObjectInfo.BeforeAction == true
          {
             foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
             {
                 if (sboForm.UniqueID == BusinessObjectInfo.FormUID)
                 {
                     sboForm.HANDLE_FORMDATA_ADD_EVENT_BEFORE(ref BusinessObjectInfo, ref BubbleEvent);
                 }
            }
          }

          //GarbageCollector clean up untracked memory.
          GC.Collect();
          //suspend the current thread until it received the finalize event.
          GC.WaitForPendingFinalizers();
        }
        catch(Exception ex)
        {
          log.Error("Exception handling Handle_SBO_FormData_Add_Event[FormUID=" + BusinessObjectInfo.FormUID + "]", ex);
          m_SboApplication.MessageBox("There was a problem handling an form data event from SBO.", 1, "&Ok", "", "");
        }
      }
    }


    /// <summary>
    /// Same dispatch as the add handler, for et_FORM_DATA_UPDATE only.
    /// </summary>
    private void Handle_SBO_FormData_Update_Event(ref SAPbouiCOM.BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
    {
      BubbleEvent = true;
      if(BusinessObjectInfo.EventType == SAPbouiCOM.BoEventTypes.et_FORM_DATA_UPDATE)
      {
        try
        {
            Hashtable TmpSBOForms;
            TmpSBOForms = (Hashtable)this.m_SBOForms.Clone();

          if (BusinessObjectInfo.BeforeAction == false)
          {
             foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
             {
                if (sboForm.UniqueID == BusinessObjectInfo.FormUID)
                {
                    sboForm.HANDLE_FORMDATA_UPDATE_EVENT_AFTER(ref BusinessObjectInfo, ref BubbleEvent);
                }
             }
          }
          else //BusinessObjectInfo.BeforeAction == true
          {
            foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
            {
                if (sboForm.UniqueID == BusinessObjectInfo.FormUID)
                {
                   sboForm.HANDLE_FORMDATA_UPDATE_EVENT_BEFORE(ref BusinessObjectInfo, ref BubbleEvent);
                }
            }
          }
          //GarbageCollector clean up untracked memory.
          GC.Collect();
          //suspend the current thread until it received the finalize event.
          GC.WaitForPendingFinalizers();
        }
        catch(Exception ex)
        {
          log.Error("Exception handling Handle_SBO_FormData_Update_Event[FormUID=" + BusinessObjectInfo.FormUID + "]", ex);
          m_SboApplication.MessageBox("There was a problem handling an form data event from SBO.", 1, "&Ok", "", "");
        }
      }
    }

    /// <summary>
    /// Same dispatch as the add handler, for et_FORM_DATA_LOAD only.
    /// </summary>
    private void Handle_SBO_FormData_Load_Event(ref SAPbouiCOM.BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
    {
      BubbleEvent = true;
      if(BusinessObjectInfo.EventType == SAPbouiCOM.BoEventTypes.et_FORM_DATA_LOAD)
      {
        try
        {
            Hashtable TmpSBOForms;
            TmpSBOForms = (Hashtable)this.m_SBOForms.Clone();

          if (BusinessObjectInfo.BeforeAction == false)
          {
            foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
            {
                if (sboForm.UniqueID == BusinessObjectInfo.FormUID)
                {
                    sboForm.HANDLE_FORMDATA_LOAD_EVENT_AFTER(ref BusinessObjectInfo, ref BubbleEvent);
                }
            }
          }
          else //BusinessObjectInfo.BeforeAction == true
          {
            foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
            {
                if (sboForm.UniqueID == BusinessObjectInfo.FormUID)
                {
                    sboForm.HANDLE_FORMDATA_LOAD_EVENT_BEFORE(ref BusinessObjectInfo, ref BubbleEvent);
                }
            }
          }

          //GarbageCollector clean up untracked memory.
          GC.Collect();
          //suspend the current thread until it received the finalize event.
          GC.WaitForPendingFinalizers();
        }
        catch(Exception ex)
        {
          log.Error("Exception handling Handle_SBO_FormData_Load_Event[FormUID=" + BusinessObjectInfo.FormUID + "]", ex);
          m_SboApplication.MessageBox("There was a problem handling an form data event from SBO.", 1, "&Ok", "", "");
        }
      }
    }

    /// <summary>
    /// Handles items events dispatched from SBO.
    /// </summary>
    /// <param name="pVal">The pValu property</param>
    /// <param name="BubbleEvent">The BubbleEvent argument</param>
    private void Handle_SBO_ItemEvent(string FormUID, ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
    {
      // Dispatches item events by form type. For each registered key whose form-type part matches,
      // the After phase creates the wrapper on FORM_LOAD, closes and removes it on FORM_UNLOAD,
      // and otherwise forwards registered event types. In the Before phase FORM_LOAD and
      // FORM_UNLOAD always go to an existing wrapper, and other events go only when registered.
      // Unlike the other handlers, no forced collection runs here.
      BubbleEvent = true;

      try
      {
          //Used to clone form instances to prevent item event errors during evaluation and
          // ensure steam-lined processing.
          Hashtable TmpSBOForms;
          TmpSBOForms = (Hashtable)this.m_SBOForms.Clone();

          foreach(string regItem in this.registeredForms.Keys)
          {
              // Form type "0" is never dispatched, even if some key has that form type.
              if((regItem.Split(';')[0] == pVal.FormTypeEx) && pVal.FormTypeEx != "0")
              {
                  RegisteredForm registeredForm = ((RegisteredForm) registeredForms[regItem]);

                  if(registeredForm != null)
                  {
                      if(pVal.BeforeAction == false)
                      {
                        switch(pVal.EventType)
                        {
                            // A wrapper exists only after its After-phase FORM_LOAD, so the
                            // Before-phase FORM_LOAD below reaches only a wrapper already stored
                            // under that UID.
                            case SAPbouiCOM.BoEventTypes.et_FORM_LOAD:
                              if (registeredForm.HasEventTypeRegistered(pVal.EventType) == true)
                              {
                                  if (registeredForm.FormType == pVal.FormTypeEx)
                                  {
                                      Type actType = System.Type.GetType(registeredForm.ClassName);
                                      // Each matching registration creates its own wrapper. For
                                      // "139;A" and "139;B", a load of form F stores two wrappers,
                                      // under "F;A" and "F;B".
                                      v33ParentSboForm frm = (v33ParentSboForm)System.Activator.CreateInstance(registeredForm.AssemblyName, registeredForm.ClassName).Unwrap();
                                      frm.InitializeObject(this, FormUID);


                                      // The key uses the wrapper's UniqueID after
                                      // InitializeObject. If the key already exists, the new
                                      // wrapper is not stored but still gets the load event below.
                                      if (!m_SBOForms.ContainsKey(frm.UniqueID + ";" + registeredForm.AssemblyName))
                                      {
                                          m_SBOForms.Add(frm.UniqueID + ";" + registeredForm.AssemblyName, frm);
                                      }

                                      frm.HANDLE_FORMLOAD_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                  }
                              }
                              break;

                            case SAPbouiCOM.BoEventTypes.et_FORM_UNLOAD:
                              foreach(v33ParentSboForm sboForm in TmpSBOForms.Values)
                              {
                                  // GetType().ToString() yields the namespace-qualified type name,
                                  // so ClassName must be given in that form without an assembly
                                  // part, or no wrapper will ever match.
                                  if((sboForm.UniqueID == FormUID) && (sboForm.GetType().ToString()== registeredForm.ClassName))
                                  {
                                      sboForm.CloseForm();
                                      // The wrapper is removed from the live table before its
                                      // unload handler runs, so the handler cannot find itself in
                                      // m_SBOForms.
                                      this.m_SBOForms.Remove(FormUID + ";" + registeredForm.AssemblyName);
                                      sboForm.HANDLE_FORMUNLOAD_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                      break;
                                  }
                              }
                              break;

                            default:

                              foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
                              {
                                 // Events that the registration does not list are not forwarded,
                                 // even though the wrapper exists.
                                 if ((sboForm.UniqueID == FormUID)&&
                                    (sboForm.GetType().ToString()== registeredForm.ClassName)&&
                                    (registeredForm.HasEventTypeRegistered(pVal.EventType)))
                                 {
                                     sboForm.HANDLE_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                     break;
                                 }
                              }
                              break;
                        }
                    }
                    else
                    {
                        switch(pVal.EventType)
                        {
                            case SAPbouiCOM.BoEventTypes.et_FORM_LOAD:
                                foreach(v33ParentSboForm sboForm in TmpSBOForms.Values)
                                {
                                    if((sboForm.UniqueID == FormUID)&&
                                       (sboForm.GetType().ToString()== registeredForm.ClassName))
                                    {
                                        sboForm.HANDLE_FORMLOAD_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                        break;
                                    }
                                }
                                break;

                            case SAPbouiCOM.BoEventTypes.et_FORM_UNLOAD:
                                foreach(v33ParentSboForm sboForm in TmpSBOForms.Values)
                                {
                                    if((sboForm.UniqueID == FormUID)&&
                                        (sboForm.GetType().ToString()== registeredForm.ClassName))
                                    {
                                        sboForm.HANDLE_FORMUNLOAD_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                        break;
                                    }
                                }
                                break;

                            default:
                                foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
                                {
                                    if ((sboForm.UniqueID == FormUID)&&
                                        (sboForm.GetType().ToString()== registeredForm.ClassName)&&
                                        (registeredForm.HasEventTypeRegistered(pVal.EventType)))
                                    {
                                        sboForm.HANDLE_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                        break;
                                    }
                                }
                                break;
                        }
                    }
                  }
              }
          }
          // Hashtable.Clone is a shallow copy, so clearing it leaves m_SBOForms and its wrappers
          // untouched.
          TmpSBOForms.Clear();
      }
      catch(Exception ex)
      {
          log.Error("Exception handling Handle_SBO_ItemEvent[EventType="+ pVal.EventType + "]", ex);
          m_SboApplication.MessageBox("There was a problem handling an Item event from SBO.", 1, "&Ok", "", "");
      }
    }


    /// <summary>
    /// Handles right click events dispatched from SBO.
    /// </summary>
    /// <param name="eventInfo">The context menu event info</param>
    /// <param name="BubbleEvent">The BubbleEvent argument</param>
    private void Handle_SBO_RightClickEvent(ref SAPbouiCOM.ContextMenuInfo eventInfo, out bool BubbleEvent)
    {
      // Forwards right-click events only to the wrapper of the active form. No per-wrapper try is
      // used here, so a failing ActiveForm lookup goes straight to the outer catch and stops the
      // loop.
      BubbleEvent = true;
      try
      {
        Hashtable TmpSBOForms;
        TmpSBOForms = (Hashtable)this.m_SBOForms.Clone();

        if(eventInfo.BeforeAction == false)
        {
            foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
            {
                if (sboForm.UniqueID == this.SboApplication.Forms.ActiveForm.UniqueID)
                {
                    sboForm.HANDLE_RIGHT_CLICK_EVENT_AFTER(ref eventInfo, ref BubbleEvent);
                }
            }
        }
        else //eventInfo.BeforeAction == true
        {
            foreach (v33ParentSboForm sboForm in TmpSBOForms.Values)
            {
                if (sboForm.UniqueID == this.SboApplication.Forms.ActiveForm.UniqueID)
                {
                    sboForm.HANDLE_RIGHT_CLICK_EVENT_BEFORE(ref eventInfo, ref BubbleEvent);
                }
            }
        }
        //GarbageCollector clean up untracked memory.
        GC.Collect();
        //suspend the current thread until it received the finalize event.
        GC.WaitForPendingFinalizers();
      }
      catch(Exception ex)
      {
        log.Error("Exception handling Handle_SBO_RightClickEvent[ItemUID=" + eventInfo.ItemUID + "]", ex);
        m_SboApplication.MessageBox("There was a problem handling a right click event from SBO.", 1, "&Ok", "", "");
      }
    }


      #endregion

    #region SBO Form Handling

    /// <summary>
    /// Updates the xml DOM to have a unique form uid.
    /// </summary>
    /// <param name="XMLDocumentName">The Form XML Document to load.</param>
    /// <param name="FormUID">The new uid to give the form.</param>
    /// <returns>The SBO form.</returns>
    public SAPbouiCOM.Form UpdateSBOForm(string XMLDocumentName, string FormUID)
    {
        // Loads the named form definition and forces its uid to FormUID before loading; returns
        // null on failure.
        return CreateOrUpdateSBOForm(XMLDocumentName, FormUID);
    }

    /// <summary>
    /// Creates a new SBO form from the given XML form.
    /// </summary>
    /// <param name="XMLDocumentName">The Form XML Document to load.</param>
    /// <returns>The SBO form.</returns>
    public SAPbouiCOM.Form CreateSBOForm(string XMLDocumentName)
    {
      // An empty UID makes BatchLoadForm generate one through GetNewFormUID.
      return CreateOrUpdateSBOForm(XMLDocumentName, "");
    }

    /// <summary>
    /// Create a new SBO form with the given optional uid. Also handles
    /// updating the DOM of the XML definition.
    /// </summary>
    /// <param name="XMLDocumentName">The Form XML Document to load.</param>
    /// <param name="FormUID">The new uid to give the form.</param>
    /// <returns>An SBO Form Object.</returns>
    private SAPbouiCOM.Form CreateOrUpdateSBOForm(string XMLDocumentName, string FormUID)
    {
        // Any failure is logged and gives null. When GetFormDefinitions returns null,
        // BatchLoadForm throws on the null document, catches it and also returns null, so callers
        // must check the result.
        try
        {
            XmlDocument xmlDoc = GetFormDefinitions(XMLDocumentName);
            return BatchLoadForm(xmlDoc, FormUID);
        }
        catch (Exception ex)
        {
            log.Error("CreateOrUpdateSBOForm(): Error[Error Mess=" + ex + "]");
            return null;
        }
    }

    /// <summary>
    /// Batch load a form from the given xml.
    /// </summary>
    /// <param name="SBOXMLDocument">An <see cref="XmlDocument"/> object of an SBO form.</param>
    /// <param name="FormUID">The new uid to give the form.</param>
    private SAPbouiCOM.Form BatchLoadForm(XmlDocument SBOXMLDocument, string FormUID)
    {
        // Only the first node matching /Application/forms/action/form/@uid is changed. The XML
        // must already carry that attribute; without it SelectSingleNode returns null, the
        // assignment throws, and null is returned. Forms.Item also throws, giving null, when the
        // batch did not create a form with that UID.
        try
        {
            //Check for UID.
            if (FormUID.Length == 0)
            {
                FormUID = this.GetNewFormUID();
            }

            SBOXMLDocument.SelectSingleNode("/Application/forms/action/form/@uid").Value = FormUID;
            string xml = SBOXMLDocument.InnerXml;

            //Load the form to the SBO application in one batch
            m_SboApplication.LoadBatchActions(ref xml);
            //Get any error messages from the batch
            m_SboApplication.GetLastBatchResults();
            return this.m_SboApplication.Forms.Item(FormUID);
        }
        catch (Exception ex)
        {
            log.Error("BatchLoadForm(): Error[Error Mess=" + ex + "]");
            return null;
        }
    }

    /// <summary>
    /// A method to create a new uid for an SBO form.
    /// </summary>
    /// <returns>The unique form string.</returns>
    private string GetNewFormUID()
    {
        // Not guaranteed unique: the count plus the millisecond part (0 to 999) can repeat. For
        // example, "evbera_" + "Orders" + "3" + "45" gives "evbera_Orders345", which would also
        // come from count 34 and millisecond 5.
        return m_CompanyName + this.m_Name + m_SBOForms.Count.ToString() + DateTime.Now.Millisecond.ToString();
    }

    /// <summary>
    /// Reads the Form XML definition for the given Form
    /// from the XML folder below the startup path.
    /// </summary>
    /// <param name="FileNamexml">Name of the Form XML Document to load.</param>
    /// <returns>XmlDocument object representing the xml definition of the form.</returns>
    private XmlDocument GetFormDefinitions(string FileNamexml)
    {
        // Reduces the name to the text after its last dot and loads <StartUpPath>\XML\<name>.srf.
        // "a.Forms.Orders" becomes "Orders", but "Orders.srf" becomes "srf" and loads "srf.srf". A
        // leading dot stops the loop, since IndexOf then returns 0. Failures show a message box
        // and return null.
        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            string filePath = string.Empty;

            while(FileNamexml.IndexOf(".",0) > 0)
            {
                FileNamexml = FileNamexml.Remove(0,FileNamexml.IndexOf(".",0) + 1);
            }

            filePath = m_StartUpPath + "\\XML\\" + FileNamexml + extension;
            xmlDoc.Load(filePath);
            return xmlDoc;
        }
        catch (Exception e)
        {
            log.Error("GetFormDefinitions(): Error[Error Mess=" + e + "]");
            m_SboApplication.MessageBox("There was a problem loading the XML forms into SBO.",1,"&Ok","","");
            return null;
        }

    }
    #endregion

    #region Logging

    /// <summary>
    /// Start instance logging.
    /// </summary>
    private static void StartLogging()
    {
        // Builds the config path from System.Environment.CurrentDirectory, which is the process
        // working directory, plus logFileDir and logFileName. A missing file leaves log4net
        // unconfigured without notice. Errors go to a message box because logging is not running
        // yet.
        try
        {
            //Get The current directory the .dll is in
            String curDir = System.Environment.CurrentDirectory;
            //Parse the current directory plus the xml log4net info file name

            string filename = v33ParentSboAddOn.BaseAddOn.PropertyValues.GetPropertyValue("logFileName").Value.ToString().Trim();
            string logDir = v33ParentSboAddOn.BaseAddOn.PropertyValues.GetPropertyValue("logFileDir").Value.ToString().Trim();

            FileInfo log4netFile = new FileInfo(curDir + "\\" + logDir + "\\" + filename);

            if (log4netFile.Exists)
            {
              log4net.Config.XmlConfigurator.Configure(log4netFile);
              log.Debug("Start Log");
            }
        }
        catch(Exception x)
        {
            MessageBox.Show("StartLogging: " + x.Message,"Application Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Creates a user defined field based on another table's primary key.
    /// </summary>
    /// <param name="linkedTable">The SBO linked table.</param>
    /// <param name="fieldName">The field name (alias in SBO).</param>
    /// <param name="description">The field description.</param>
    /// <param name="tableName">The table name the field will belong to.</param>
    /// <param name="type">The SBO Field Type.</param>
    /// <param name="subType">The SBO Field Sub-Type.</param>
    /// <param name="size">The length of the field</param>
    /// <returns>True if Successful False if Unsuccessful</returns>
    protected bool CreateUDFWithLinkedTable(string linkedTable,
                                            string fieldName,
                                            string description,
                                            string tableName,
                                            SAPbobsCOM.BoFieldTypes type,
                                            SAPbobsCOM.BoFldSubTypes subType,
                                            int size)
    {
      // Adds a field whose values refer to linkedTable. Add returns nonzero on failure; the DI
      // error is then shown, logged and put on the status bar. The metadata object is released on
      // both paths, and the forced collection runs only after success.
      SAPbobsCOM.UserFieldsMD oUserFieldMD = (SAPbobsCOM.UserFieldsMD)m_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
      int lErrCode;
      string sErrMsg;

      oUserFieldMD.TableName = tableName;           //Gets the user defined table name.
      oUserFieldMD.Description = description;              //Gets the user defined field description.
      oUserFieldMD.Name = fieldName;                    //Gets the user defined field name.
      oUserFieldMD.Type = type; //Gets the user defined field type.
      oUserFieldMD.SubType = subType;                      //Gets the user defined field sub type.
      oUserFieldMD.Size = size;                            //Gets the user defined field size.

      oUserFieldMD.LinkedTable = linkedTable;              //Sets the user defined field link table.
      //Add field
      if (oUserFieldMD.Add() != 0)
      {
        m_SboCompany.GetLastError(out lErrCode, out sErrMsg);
        MessageBox.Show(lErrCode + sErrMsg, "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        log.Error("Exception CreateUDFWithLinkedTable - v33Parent AddOn - " + sErrMsg);
        this.m_SboApplication.StatusBar.SetText("Failed to create User Field on " + tableName + " -" + sErrMsg, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
        Marshal.ReleaseComObject(oUserFieldMD);
        return false;
      }

      Marshal.ReleaseComObject(oUserFieldMD);
      GC.Collect();
      GC.WaitForPendingFinalizers();

      return true;
    }

    /// <summary>
    /// Creates a user defined field.
    /// </summary>
    /// <param name="fieldName">The field name (alias in SBO).</param>
    /// <param name="description">The field description.</param>
    /// <param name="tableName">The table name the field will belong to.</param>
    /// <param name="type">The SBO Field Type.</param>
    /// <param name="subType">The SBO Field Sub-Type.</param>
    /// <param name="size">The length of the field</param>
    /// <returns>True if Successful False if Unsuccessful</returns>
    protected bool CreateUserDefinedField(string fieldName,
                                          string description,
                                          string tableName,
                                          SAPbobsCOM.BoFieldTypes type,
                                          SAPbobsCOM.BoFldSubTypes subType,
                                          int size)
    {
        // Same pattern as CreateUDFWithLinkedTable without a linked table; size is set only for
        // non-numeric types.
        SAPbobsCOM.UserFieldsMD oUserFieldMD = (SAPbobsCOM.UserFieldsMD)m_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
        int lErrCode;
        string sErrMsg;

        oUserFieldMD.TableName = tableName;           //Gets the user defined table name.
        oUserFieldMD.Description = description;              //Gets the user defined field description.
        oUserFieldMD.Name = fieldName;                    //Gets the user defined field name.
        oUserFieldMD.Type = type; //Gets the user defined field type.
        oUserFieldMD.SubType = subType;                      //Gets the user defined field sub type.
        if (type != SAPbobsCOM.BoFieldTypes.db_Numeric)
        {
          oUserFieldMD.Size = size;    //Gets the user defined field size.
        }

        //Add field
        if (oUserFieldMD.Add() != 0)
        {
          m_SboCompany.GetLastError(out lErrCode, out sErrMsg);
          MessageBox.Show(lErrCode + sErrMsg, "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          log.Error("Exception CreateUserDefinedField - v33Parent AddOn - " + sErrMsg);
          this.m_SboApplication.StatusBar.SetText("Failed to create user Field - " + fieldName + "-" + sErrMsg, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
          Marshal.ReleaseComObject(oUserFieldMD);
          return false;
        }

        Marshal.ReleaseComObject(oUserFieldMD);
        GC.Collect();
        GC.WaitForPendingFinalizers();

        return true;
    }

    /// <summary>
    /// Looks the table up first, so calling it for an existing table returns true without changes;
    /// only a failed Add returns false.
    /// </summary>
    protected bool CreateUserDefinedTable(string tableName, string description, SAPbobsCOM.BoUTBTableType type)
    {
        SAPbobsCOM.UserTablesMD userTable = (SAPbobsCOM.UserTablesMD)m_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserTables);
        int lErrCode;
        string sErrMsg;

        //if table does not exist
        if(!userTable.GetByKey(tableName))
        {
          m_SboApplication.StatusBar.SetText(tableName + " does not exist, creating user table.", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);

          userTable.TableName = tableName;
          userTable.TableDescription = description;
          userTable.TableType = type;

          if(userTable.Add() != 0)
          {
            m_SboCompany.GetLastError(out lErrCode, out sErrMsg);
            MessageBox.Show(lErrCode + sErrMsg, "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            log.Error("Exception CreateUserDefinedTable - v33Parent AddOn - " + sErrMsg);
            this.m_SboApplication.StatusBar.SetText("Failed to create User Table - " + tableName + "- " + sErrMsg, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            Marshal.ReleaseComObject(userTable);
            return false;
          }
        }

        Marshal.ReleaseComObject(userTable);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        return true;
    }

    /// <summary>
    /// Creates the Validated list of user defined values.
    /// </summary>
    /// <param name="TableName">The user defined table name the field exists in</param>
    /// <param name="udfItems">A Hashtable of valid values</param>
    /// <param name="defaultVal">A default value to assign by default.</param>
    /// <param name="fieldName">The field name (alias in SBO).</param>
    /// <param name="fieldDesc">The field description.</param>
    /// <param name="fieldtype">The SBO Field Type.</param>
    /// <param name="subtype">The SBO Field Sub-Type.</param>
    /// <param name="size">The length of the field</param>
    /// <returns>True if Successful False if Unsuccessful</returns>
    protected bool CreateValidValueUDFs(string TableName,
                                        Hashtable udfItems,
                                        string defaultVal,
                                        string fieldName,
                                        string fieldDesc,
                                        SAPbobsCOM.BoFieldTypes fieldtype,
                                        SAPbobsCOM.BoFldSubTypes subtype,
                                        int size)
    {
      // Only the values of udfItems are used, as ValidValue entries; their order follows Hashtable
      // enumeration, not insertion. An empty defaultVal sets no default. Returns false after
      // reporting the DI error when Add fails.
      bool retVal = true;
      SAPbobsCOM.UserFieldsMD udfs = (SAPbobsCOM.UserFieldsMD)m_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
      int lErrCode;
      string sErrMsg;

      udfs.TableName = TableName;
      udfs.Description = fieldDesc;
      udfs.Name = fieldName;
      udfs.Type = fieldtype;
      udfs.SubType = subtype;

      if (fieldtype != SAPbobsCOM.BoFieldTypes.db_Numeric)
      {
          udfs.Size = size;
      }

      foreach (ValidValue udfValue in udfItems.Values)
      {
        udfs.ValidValues.Add();
        udfs.ValidValues.Value = udfValue.UDFValue;
        udfs.ValidValues.Description = udfValue.UDFDescription;
      }

      if (defaultVal.Length > 0)
      {
          udfs.DefaultValue = defaultVal;
      }
      if (udfs.Add() != 0)
      {
        m_SboCompany.GetLastError(out lErrCode, out sErrMsg);
        this.m_SboApplication.StatusBar.SetText("Failed to create User Field - " + fieldName + "-" + TableName + "-" + sErrMsg, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
        MessageBox.Show(lErrCode + sErrMsg);
        log.Error("Exception CreateValidValueUDFs - v33Parent AddOn - " + sErrMsg);
        retVal = false;
        Marshal.ReleaseComObject(udfs);
        return retVal;
      }

      Marshal.ReleaseComObject(udfs);
      GC.Collect();
      GC.WaitForPendingFinalizers();

      return retVal;
    }

    protected bool CreateBooleanUserDefinedField(string fieldName,
                                                 string description,
                                                 string tableName,
                                                 SAPbobsCOM.BoFieldTypes type,
                                                 SAPbobsCOM.BoFldSubTypes subType,
                                                 int size)
    {
      // The field is always created as numeric with no sub-type; the type argument only decides
      // whether size is applied, and subType is unused. Its two allowed values are "1" (TRUE) and
      // "0" (FALSE).
      SAPbobsCOM.UserFieldsMD oUserFieldMD = (SAPbobsCOM.UserFieldsMD)m_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
      int lErrCode;
      string sErrMsg;

    oUserFieldMD.TableName = tableName;
    oUserFieldMD.Description = description;
    oUserFieldMD.Name = fieldName;
    oUserFieldMD.Type = SAPbobsCOM.BoFieldTypes.db_Numeric;
    oUserFieldMD.SubType = SAPbobsCOM.BoFldSubTypes.st_None;
    if (type != SAPbobsCOM.BoFieldTypes.db_Numeric)
    {
        oUserFieldMD.Size = size;
    }
    oUserFieldMD.ValidValues.Add();
    oUserFieldMD.ValidValues.Value = "1";
    oUserFieldMD.ValidValues.Description = "TRUE";
    oUserFieldMD.ValidValues.Add();
    oUserFieldMD.ValidValues.Value = "0";
    oUserFieldMD.ValidValues.Description = "FALSE";

      if (oUserFieldMD.Add() != 0)
      {
        m_SboCompany.GetLastError(out lErrCode, out sErrMsg);
        MessageBox.Show(lErrCode + sErrMsg, "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        log.Error("Exception CreateBooleanUserDefinedField - v33Parent AddOn - " + sErrMsg);
        this.m_SboApplication.StatusBar.SetText("Failed to create boolean User Field - " + sErrMsg, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
        Marshal.ReleaseComObject(oUserFieldMD);
        return false;
      }

      Marshal.ReleaseComObject(oUserFieldMD);
      GC.Collect();
      GC.WaitForPendingFinalizers();

      return true;
    }

    /// <summary>
    /// Gets a record set based on the given query.
    /// </summary>
    /// <param name="queryStr">The query to run.</param>
    /// <returns>A new row from the query or null.</returns>
    public static SAPbobsCOM.Recordset GetRecordset(string queryStr)
    {
        // Static helper on the registered instance, so SetInstance must have run. Returns null
        // when the query yields no rows (EoF right after DoQuery); otherwise the recordset is at
        // its first row.
        SAPbobsCOM.Recordset recordSet;

        recordSet = (SAPbobsCOM.Recordset)theInstance.SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
        recordSet.DoQuery(queryStr);
        if (!recordSet.EoF)
        {
            return recordSet;
        }
        else
        {
            return null;
        }
    }
    #endregion

      #region Internal Classes

      /// <summary>
      /// Class used to wrap an IWin32Window instance from a window handle.
      /// </summary>
      public class B1Window : IWin32Window
      {
          /// <summary>
          /// Wraps a raw window handle so it can be passed where WinForms expects an IWin32Window
          /// owner.
          /// </summary>
          private IntPtr _hwnd;

          IntPtr IWin32Window.Handle
          {
              get { return _hwnd; }
          }

          public B1Window(IntPtr handle)
          {
              _hwnd = handle;
          }
      }

      /// <summary>
      ///  Class used for storing valid values for UDFs
      /// </summary>
      public class ValidValue
      {
        /// <summary>
        /// Value and description pair read by CreateValidValueUDFs for each allowed value of a
        /// field.
        /// </summary>
        string udfValue;
        string udfDescription;

        public ValidValue(string udfValue, string udfDescription)
        {
            this.udfValue = udfValue;
            this.udfDescription = udfDescription;
        }

        public string UDFValue
        {
          get { return udfValue; }
          set { udfValue = value; }
        }

        public string UDFDescription
        {
          get { return udfDescription; }
          set { udfDescription = value; }
        }

      }
      #endregion

    #region Splash Screen

    /// <summary>
    /// Runs on the splash thread. The dialog is shown only when a process named "SAP Business One"
    /// exists; otherwise the thread ends at once. ShowDialog blocks until the constructor aborts
    /// the thread.
    /// </summary>
    private void LaunchSplashScreen()
    {
        frmSplash form = new frmSplash();
        form.SetAddOnName(this.splashScreen.AddOnName);

        // The image and wait message are applied only when set, so the form keeps its own defaults
        // for anything left empty.
        if(this.splashScreen.CompanyImage != null)
        {
            form.SetImage(this.splashScreen.CompanyImage,this.splashScreen.SizeMode);
        }

        if(this.splashScreen.WaitMessage != string.Empty)
        {
            form.SetWaitMessage(this.splashScreen.WaitMessage);
        }

        System.Diagnostics.Process[] procs =
      System.Diagnostics.Process.GetProcessesByName("SAP Business One");
        if(procs.Length != 0)
        {
            B1Window mainWindow = new B1Window(procs[0].MainWindowHandle);

            //Launch main splash screen
            form.TopMost = true;
            form.Activate();
            form.ShowDialog();
        }
    }

    #endregion
  }
}
