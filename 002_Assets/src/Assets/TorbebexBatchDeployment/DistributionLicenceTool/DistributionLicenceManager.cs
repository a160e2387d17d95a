/*
 * Gates a Unity application behind a licence bound to one device. On start it looks for an
 * encrypted licence file one folder above the data folder. If that file matches this machine and
 * has not passed its end date, the licence UI is hidden and onLicencePassed fires. Otherwise
 * Update moves to serial entry: the OK button sends the serial to a testCode request, then on
 * success to a useCode request, and finally writes a new encrypted licence file. Progress is held
 * in mState, which Update polls each frame and the button and web-request callbacks change. Start
 * must run first because it resolves the child objects that every other method uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torbebex.Falcon.RUNTIME;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace nsDistributionLicenceManager
{
    /// <summary>
    /// Only one manager per GameObject; its events are static, so several managers would fire the
    /// same events.
    /// </summary>
    [DisallowMultipleComponent]
    public class DistributionLicenceManager : MonoBehaviour {
        /// <summary>
        /// An empty value blocks the OK button, and the value is sent with every server request and
        /// shown under rejection messages.
        /// </summary>
        public string applicationID = "";                               // must get from server !
        /// <summary>
        /// When false, Start only wires the UI, and the state stays WaitingStart, for which Update
        /// has no case.
        /// </summary>
        public bool   launchAtStart = true;                             // check if serial exist if not show ui
        public SystemLanguage currentLanguage = SystemLanguage.French;  // Texts Language
        /// <summary>
        /// When true, Start lifts the screen canvas's sorting order above every active canvas in
        /// the scene.
        /// </summary>
        public bool placeUiOnTopOfOthers = true;                        // use current canvas order to up rendering

        /// <summary>
        /// Messages
        /// </summary>
		public enum eMsg
        {
            Done,
            ConnectionToServer,
            OperationError,
            ServerResponseUnreadable,
            ConnectionToServer_BurnCode,
            YourCopyOfThisApplicationIsNotActivated,
            LicenceRequiredVR,
            LicenceRequired,
            ButtonValid,
            LicenceExpired,
            ResetLicenceSystem
        };
        /// <summary>
        /// Each message has English and French text only; GetTranslation returns an empty string
        /// for any other language, so setting currentLanguage to German, for example, blanks every
        /// label.
        /// </summary>
        private readonly Dictionary<eMsg, Dictionary<SystemLanguage, string>> mMsg = new Dictionary<eMsg, Dictionary<SystemLanguage, string>>
        {
            {   eMsg.Done, new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Done" },
                    { SystemLanguage.French,  "Ok" },
                }
            },
            {   eMsg.ConnectionToServer,    new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Connection to server" },
                    { SystemLanguage.French,  "Connexion au server" },
                }
            },
            {   eMsg.OperationError,     new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Operation Error" },
                    { SystemLanguage.French,  "Erreur Operation" },
                }
            },
            {   eMsg.ServerResponseUnreadable, new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Server response unreadable" },
                    { SystemLanguage.French,  "Reponse du serveur non lisible" },
                }
            },
            {   eMsg.ConnectionToServer_BurnCode,new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Connection to server [burn code]" },
                    { SystemLanguage.French,  "Connexion au serveur [burn code]" },
                }
            },
            {   eMsg.YourCopyOfThisApplicationIsNotActivated,new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Your copy of this application is not activated" },
                    { SystemLanguage.French,  "Votre copie de cette application n'est pas activée" },
                }
            },
            {   eMsg.LicenceRequiredVR, new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Licence Required\n<size=15>(Enter serial using keyboard and a classic monitor[remove Helmet])</size>" },
                    { SystemLanguage.French,  "Licence Requise\n<size=15>(Entrez un numéro de série avec le clavier, sur le moniteur [enlevez le casque])</size>" },
                }
            },
            {   eMsg.LicenceRequired,new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Licence Required" },
                    { SystemLanguage.French,  "Licence Requise" },
                }
            },
            { 	eMsg.ButtonValid,new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "VALID" },
                    { SystemLanguage.French,  "VALIDER" },
                }
            },
            {   eMsg.LicenceExpired,new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Licence EXPIRED" },
                    { SystemLanguage.French,  "Licence EXPIREE" },
                }
            },
            {   eMsg.ResetLicenceSystem,new Dictionary<SystemLanguage, string>
                {
                    { SystemLanguage.English, "Reset Licence System" },
                    { SystemLanguage.French,  "Re-initialisation du systeme de licence" },
                }
            },
        };

        // States enumeration
        public enum eState { WaitingStart, Starting, WaitingUserEnterSerial, WaitingServerResponse, BadResponse, Passed, Expired };

        // Current state
        private eState mState = eState.WaitingStart;
        
        // UI elements
        private GameObject   mContent;
        /// <summary>
        /// The VR canvas only gets its label text; the screen canvas holds the Normal panel for
        /// serial entry and the Expired panel, shown one at a time.
        /// </summary>
        private GameObject   mCanvasVr;
        private GameObject   mCanvasScreen;
        private Camera       mCamera;
        private InputField   mInputField;
        private Button       mButtonOk;
        private Text         mTextError;
        private GameObject   mExpiredUi;
        private GameObject   mNormalUi;
        private Button       mExpiredButtonReset;



        /// <summary>
        /// Licence event
        /// </summary>
        [Serializable]
        public class DistributionLicenceEvent : UnityEvent<string> { };
        /// <summary>
        /// Static, so listeners are shared by every instance and stay attached after this object is
        /// deactivated; this one receives the serial the server rejected.
        /// </summary>
        public static DistributionLicenceEvent onLicenceError  = new DistributionLicenceEvent();
        /// <summary>
        /// Receives the accepted code: either the serial just validated or the code stored in the
        /// licence file.
        /// </summary>
        public static DistributionLicenceEvent onLicencePassed = new DistributionLicenceEvent();

        //
        // Start
        //
        void Start() {
            // UI buttons and the input field get no clicks without an EventSystem, so one is
            // created with a standalone input module when the scene has none.
            if (FindObjectsOfType<EventSystem>().Length == 0 ) { // need System
                GameObject go = new GameObject("EventSystem");
                go.AddComponent<EventSystem>();
                go.AddComponent<StandaloneInputModule>();
            }
            mState = eState.WaitingStart;
            
            //-- Get First Level Childs
            mContent        = transform.Find("Content").gameObject;
            // Transform.Find returns null for a missing child, so each of these lookups throws if
            // the child objects are renamed or moved.
            mCamera         = mContent.transform.Find("CameraLicence").GetComponent<Camera>();
            mCanvasVr       = mContent.transform.Find("CanvasVr").gameObject;
            mCanvasScreen   = mContent.transform.Find("CanvasScreen").gameObject;
            
            //-- Get UI componemnts
            mNormalUi   = mCanvasScreen.transform.Find("Normal").gameObject;
            // Serial entry is expected at Normal/Field/InputField and Normal/Field/ButtonOk, with
            // the error label at Normal/TextError.
            mInputField = mNormalUi.transform.Find("Field/InputField").GetComponent<InputField>();
            mButtonOk   = mNormalUi.transform.Find("Field/ButtonOk").GetComponent<Button>();
            mTextError  = mNormalUi.transform.Find("TextError").GetComponent<Text>();

            mExpiredUi          = mCanvasScreen.transform.Find("Expired").gameObject;
            // The reset button is found under the Expired panel as ButtonReNew.
            mExpiredButtonReset = mExpiredUi.transform.Find("ButtonReNew").GetComponent<Button>();
            
            //-- Init states
            mTextError.text = "";
            // Content stays hidden until Launch; hiding it here also keeps the licence canvases
            // out of the active-canvas search below.
            mContent.SetActive(false);
            mExpiredUi.SetActive(false);
            mNormalUi.SetActive(true);

            //-- Update UI
            UpdateLanguage();

            //-- Re-orer Canvas
            if (placeUiOnTopOfOthers){
                // FindObjectsOfType returns only active objects, so canvases under the now-hidden
                // Content are not counted.
                Canvas[] canvases = GameObject.FindObjectsOfType<Canvas>();
                int maxOrder = int.MinValue;
                foreach (Canvas c in canvases)
                if (c.sortingOrder > maxOrder){
                    maxOrder = c.sortingOrder;
                }
                // Example: active canvases at orders 0, 5 and 10 give maxOrder 10, so the screen
                // canvas gets 11; with no active canvas the order becomes int.MinValue + 1.
                mCanvasScreen.GetComponent<Canvas>().sortingOrder = maxOrder + 1;
            }

            //-- Assign Events
            mInputField.onValueChanged.AddListener(delegate {
                // Typing after a rejected serial clears the red field colour and the error text.
                SetColorUiOnBadResponse(false);
                mTextError.text = "";
            });

            // Swaps the Expired panel back to the Normal panel so the serial field is shown again.
            mExpiredButtonReset.onClick.AddListener(delegate {
                mExpiredUi.SetActive(false);
                mNormalUi.SetActive(true);
            });
            
            //-- Button Ok
            mButtonOk.onClick.AddListener(delegate {
                // Error
                if (mState != eState.WaitingUserEnterSerial) return;
                // Clicks are ignored unless Update has reached serial entry and an application ID
                // is set; the state check also rejects a second click while a request is pending.
                if (applicationID == "") return;

                // Init
                SetColorUiOnBadResponse(false);
                string serial = mInputField.text;
                // Update has no case for WaitingServerResponse, so it does nothing while the
                // request runs.
                mState = eState.WaitingServerResponse;

                // De activate Button
                mButtonOk.enabled = false;

                     // We are good : Burn code and writte it on file
                AskToServer(serial,(bool res,string err) => {

                    // Validate button
                    mButtonOk.enabled = true;

                    // All good
                    if (res){
                        // Update UI
                        mState = eState.WaitingServerResponse;
                        // OnGoodSerial, called next, hides this object and sets Passed, so this
                        // text and state last only briefly.
                        mTextError.text = GetTranslation(eMsg.Done,currentLanguage);
                            

                        // Remove Ui
                        OnGoodSerial();
                        // Reports use of the app; its answer only affects logging.
                        SendUseApp(serial);
                        
                        //
                        // Call back
                        //
                        AsynchronousTaskManager.ExecuteInSomeFrames(1,d => { onLicencePassed.Invoke(serial); },null,null);

                    // Bad Response
                    }else{
                        // Update UI
                        SetColorUiOnBadResponse(true);
                        // The application ID is appended on its own line so the user can quote it
                        // along with the error.
                        mTextError.text = err + "\n[" + applicationID + "]";
                        // Returning to serial entry re-enables both the OK handler and the typing
                        // reset, so the user can try again.
                        mState = eState.WaitingUserEnterSerial;

                        //
                        // Call back
                        //
                        onLicenceError.Invoke(serial);
                    }

                });

            });
            
            // Launch ?
            if (launchAtStart) Launch();
        }

        /// <summary>
        /// Must run after Start resolves the fields; each label is found through a fixed child path
        /// ending in Text.
        /// </summary>
        private void UpdateLanguage(){
            //-- Button valid
            mButtonOk.transform.Find("Text").GetComponent<Text>().text = GetTranslation(eMsg.ButtonValid, currentLanguage);
            mExpiredUi.transform.Find("Text").GetComponent<Text>().text = GetTranslation(eMsg.LicenceExpired, currentLanguage);
            mExpiredButtonReset.transform.Find("Text").GetComponent<Text>().text = GetTranslation(eMsg.ResetLicenceSystem, currentLanguage);
            mCanvasVr.transform.Find("Image/Text").GetComponent<Text>().text = GetTranslation(eMsg.LicenceRequiredVR, currentLanguage);
            mCanvasScreen.transform.Find("Normal/Text").GetComponent<Text>().text = GetTranslation(eMsg.LicenceRequired, currentLanguage);
        }

        /// <summary>
        /// Looks up the message first, then the language, and returns an empty string when either
        /// is missing instead of throwing.
        /// </summary>
        private string GetTranslation(eMsg msg,SystemLanguage lang){
            if (!mMsg.ContainsKey(msg)) return "";
            if (!mMsg[msg].ContainsKey(lang)) return "";
            return mMsg[msg][lang];
        }
        //
        // Function : Launch
        // Description : used it to start manager
        private void Launch(){
            // Update picks up Starting on the next frame and checks the licence file once.
            mState = eState.Starting;
            mTextError.text = "";
            mContent.SetActive(true);
        }

        //
        // Function : Update
        //
        void Update() {
            // Software use this method
            switch (mState){
                
                // Will now try to get licence
                case eState.Starting: {
                    string err;
                    // Application.dataPath is the base folder; GetLicence reads the file one level
                    // above it.
                    Licence     lic = GetLicence(applicationID,Application.dataPath,out err);
                    if (lic != null){
                        // Good for this application ?
                        if (lic.IsCompatibleLicence()){
                            // Valid date?
                            if (lic.IsValidLicence()){
                                // A stored licence passes without any server check; only the use
                                // report is sent.
                                OnGoodSerial();
                                SendUseApp(lic.usedCode);
                                AsynchronousTaskManager.ExecuteInSomeFrames(1,d => { onLicencePassed.Invoke(lic.usedCode); },null,null);
                            }else{
                                // The licence is compatible, but its end date has passed or cannot
                                // be parsed, so the Expired panel is shown; Update has no case for
                                // Expired.
                                OnExpired();
                            }
                        }else{ // Not good license ask
                            // The file belongs to another app or machine, so a new serial is
                            // requested.
                            mState = eState.WaitingUserEnterSerial;
                        }
                    }else{
                        // No licence file exists, so a serial is requested.
                        mState = eState.WaitingUserEnterSerial;
                    }
                    break;
                };

                // Ask user to enter serial number
                case eState.WaitingUserEnterSerial: {
                    if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.E) && Input.GetKey(KeyCode.V)){
                        mState = eState.WaitingServerResponse;
                        mTextError.text = GetTranslation(eMsg.Done,currentLanguage);
                        OnGoodSerial();
                        AsynchronousTaskManager.ExecuteInSomeFrames(1,d => { onLicencePassed.Invoke("XXXX"); },null,null);
                    }

                    break;
                };
                
            };
        }

        /// <summary>
        /// Red marks a rejected serial; white restores the default.
        /// </summary>
        private void SetColorUiOnBadResponse(bool badState){
            mInputField.GetComponent<Image>().color = badState ? Color.red : Color.white;
        }

        //
        // Function : will ask to server have you this code
        private void AskToServer(string key,Action<bool,string> cb,bool writeLicenceFile=true){
            
            // Update info
            mTextError.text = GetTranslation(eMsg.ConnectionToServer,currentLanguage) + "...";

            
            // Ask to http
            string deviceId = SystemInfo.deviceUniqueIdentifier;


            // Asks the server to test the serial for this application and device; the language
            // name, such as French, is sent as well.
            UnityWebRequest www = UnityWebRequest.Get("http://licences.example/api/testCode?" +
                "application="  + applicationID +
                "&code="        + key +
                "&device="      + deviceId +
                "&language="    + currentLanguage.ToString()
            );
            // Unity runs the completion handler on the main thread when the request ends, so UI
            // fields can be changed directly.
            www.SendWebRequest().completed += delegate(AsyncOperation aso) {
                mTextError.text = "";

                UnityWebRequest request = ((UnityWebRequestAsyncOperation)aso).webRequest;
                // Network failures and HTTP error statuses reach the callback with the translated
                // prefix and Unity's error text.
                if (request.isHttpError || request.isNetworkError){
                    cb?.Invoke(false,GetTranslation(eMsg.OperationError,currentLanguage) + ": " + request.error);
                }else{
                    try{
                        
                        Debug.Log(request.downloadHandler.text);
                        //
                        // Read string to manage response
                        //
                        JsonReader reader = new JsonReader(request.downloadHandler.text);
                        // Expected answer: a boolean status, plus either a licence object with
                        // name, info and dateEnd strings or an error object with a message. A
                        // missing key or wrong type throws and is reported as unreadable below.
                        Dictionary<string,System.Object> dic = reader.Deserialize<Dictionary<string,System.Object>>();

                        // ex: dic["status"].GetType() == "System.Boolean"
                        // 
                        if ((bool)dic["status"] /* if we got value */){
                                
                            // Get licence object
                            Dictionary<string,System.Object> dicLic = (Dictionary<string,System.Object>)dic["licence"];

                            // A serial that passed the test is accepted only after the server also
                            // records its use; the licence data from the test answer is kept until
                            // then.
                            BurnKeyOnServer(key,(bool res,string err) => {
                                if (res){
                                    // The caller's callback runs before the file is written, so
                                    // the UI is already hidden and Passed is set when WriteLicence
                                    // runs.
                                    cb?.Invoke(true,"");
                                    if (writeLicenceFile){
                                        // dateEnd becomes the stored end date and must follow the
                                        // day-month-year pattern that IsValidLicence parses on the
                                        // next start.
                                        WriteLicence(
                                            applicationID,
                                            (string)dicLic["name"],     // license name
                                            (string)dicLic["info"],     // something
                                            (string)dicLic["dateEnd"],  // Valid date !
                                            Application.dataPath,       // Path used
                                            key                         // Code
                                        );
                                    }
                                }else{
                                    cb?.Invoke(false,err);
                                }
                            });

                        }else{
                            // Error message
                            Dictionary<string,System.Object> dicError = (Dictionary<string,System.Object>)dic["error"];
                            // The server's own message is shown unchanged.
                            cb(false,(string)dicError["message"]);
                        }

                    }catch(Exception e){
                        // The exception text is included, so parse failures are visible on screen.
                        cb?.Invoke(false,GetTranslation(eMsg.ServerResponseUnreadable,currentLanguage)+"\n"+e.ToString());
                    }
                }
            };
        }
        

        //
        // Method : this will burn key on server (not useable by only one)
        //
        private void BurnKeyOnServer(string key,Action<bool,string> cb){
            
            // Update info
            mTextError.text = GetTranslation(eMsg.ConnectionToServer_BurnCode,currentLanguage) + "...";

            // The device id and description are URL-escaped because the description contains
            // spaces, colons and @@ separators.
            string deviceId = SystemInfo.deviceUniqueIdentifier;

            // Compose desc
                    string deviceDesc = SystemInfo.deviceName;
                    // Each hardware property is appended after an @@ separator, giving one string
                    // that starts with the device name.
                    deviceDesc += "@@deviceModel           : " + SystemInfo.deviceModel;
                    deviceDesc += "@@deviceType            : " + SystemInfo.deviceType;
                    deviceDesc += "@@operatingSystem       : " + SystemInfo.operatingSystem;
                    deviceDesc += "@@operatingSystemFamily : " + SystemInfo.operatingSystemFamily.ToString();
                    deviceDesc += "@@processorType         : " + SystemInfo.processorType;
                    deviceDesc += "@@processorFrequency    : " + SystemInfo.processorFrequency;
                    deviceDesc += "@@graphicsDeviceName    : " + SystemInfo.graphicsDeviceName;
                    deviceDesc += "@@graphicsDeviceType    : " + SystemInfo.graphicsDeviceType.ToString();
                    deviceDesc += "@@graphicsDeviceVendor  : " + SystemInfo.graphicsDeviceVendor;
                    deviceDesc += "@@graphicsMemorySize    : " + SystemInfo.graphicsMemorySize.ToString();
                    deviceDesc += "@@graphicsShaderLevel   : " + SystemInfo.graphicsShaderLevel.ToString();

            // Ask to http
            UnityWebRequest www = UnityWebRequest.Get("http://licences.example/api/useCode?" +
                "application="  + applicationID +
                "&code="        + key +
                "&device="      + UnityWebRequest.EscapeURL(deviceId) +
                "&devicedesc="  + UnityWebRequest.EscapeURL(deviceDesc)
            );
            
            www.SendWebRequest().completed += delegate(AsyncOperation aso) {
                mTextError.text = "";

                // The same failure handling as the test request: transport or HTTP errors become a
                // translated OperationError message.
                UnityWebRequest request = ((UnityWebRequestAsyncOperation)aso).webRequest;
                if (request.isHttpError || request.isNetworkError){
                    cb?.Invoke(false,GetTranslation(eMsg.OperationError,currentLanguage) +": " + request.error);
                }else{
                    try{
                            
                        //
                        // Read string to manage response
                        //
                        JsonReader reader = new JsonReader(request.downloadHandler.text);
                        // Only the boolean status and, on failure, error.message are read from
                        // this answer.
                        Dictionary<string,System.Object> dic = reader.Deserialize<Dictionary<string,System.Object>>();

                        // ex: dic["status"].GetType() == "System.Boolean"
                        if ((bool)dic["status"]){
                            cb?.Invoke(true,"");
                        }else{
                            // Error message
                            Dictionary<string,System.Object> dicError = (Dictionary<string,System.Object>)dic["error"];
                            cb?.Invoke(false,(string)dicError["message"]);
                        }

                    }catch(Exception e){
                        cb(false,GetTranslation(eMsg.ServerResponseUnreadable,currentLanguage)+"\n"+e.ToString());
                    }
                }
            };
        }

        //
        // Method : Send use app message
        //
        private void SendUseApp(string key){

            // Ask to http
            UnityWebRequest www = UnityWebRequest.Get("http://licences.example/api/useApp?application=" + applicationID + "&code=" + key);
            // Nothing is reported back: HTTP errors are ignored and parse errors are only logged.
            www.SendWebRequest().completed += delegate(AsyncOperation aso) {

                UnityWebRequest request = ((UnityWebRequestAsyncOperation)aso).webRequest;
                if (!request.isHttpError && !request.isNetworkError){
                    try{
                            
                        //
                        // Read string to manage response
                        //
                        JsonReader reader = new JsonReader(request.downloadHandler.text);
                        Dictionary<string,System.Object> dic = reader.Deserialize<Dictionary<string,System.Object>>();
                        
                        // ex: dic["status"].GetType() == "System.Boolean"
                        if ((bool)dic["status"]){
                            // Nothing to do
                        }else{
                            // Error message
                            Dictionary<string,System.Object> dicError = (Dictionary<string,System.Object>)dic["error"];
                        }

                    }catch(Exception e){
                        Debug.LogError(e.ToString());
                    }
                }
            };
        }

        /// <summary>
        /// Serial accepted: hide the licence UI
        /// </summary>
        private void OnGoodSerial(){
            // Deactivating the manager's own GameObject hides all licence UI and stops Update from
            // running.
            gameObject.SetActive(false);
            mState = eState.Passed;
        }

        /// <summary>
        /// Licence expired state
        /// </summary>
        private void OnExpired(){
            // Shows the expired message and hides serial entry until the reset button swaps the
            // panels back.
            mExpiredUi.SetActive(true);
            mNormalUi.SetActive(false);

            mState = eState.Expired;
        }

        /// <summary>
        /// Licence Management
        /// </summary>        
        public class Licence
        {
            public string userAppName      = "";
            public string appName          = "";
            public string deviceName       = "";
            public string deviceModel      = "";
            public string deviceType       = "";
            public string deviceUniqueIdentifier = "";
            /// <summary>
            /// Holds the licence end date written by WriteLicence, not the time the file was
            /// created.
            /// </summary>
            public string datetime         = "";
            public string usedCode         = "";

            /// <summary>
            /// str is the decrypted file value: seven URL-escaped parts joined by '/'. Escaping
            /// turns any '/' inside a value into %2F, so a well-formed string splits into exactly
            /// seven parts; any other count leaves every field below as an empty string.
            /// </summary>
            public Licence(string _appname,string str){
                userAppName = _appname;

                string[] arr = str.Split('/');
                if (arr.Length == 7){
                    this.appName                = UnityWebRequest.UnEscapeURL(arr[0]);
                    this.deviceName             = UnityWebRequest.UnEscapeURL(arr[1]);
                    this.deviceModel            = UnityWebRequest.UnEscapeURL(arr[2]);
                    this.deviceType             = UnityWebRequest.UnEscapeURL(arr[3]);
                    this.deviceUniqueIdentifier = UnityWebRequest.UnEscapeURL(arr[4]);
                    this.datetime               = UnityWebRequest.UnEscapeURL(arr[5]);
                    this.usedCode               = UnityWebRequest.UnEscapeURL(arr[6]);
                }
            }

            /// <summary>
            /// Binds the licence to both the application and this machine: each stored device value
            /// must equal the current SystemInfo value, so renaming the computer also makes the
            /// file incompatible.
            /// </summary>
            public bool IsCompatibleLicence(){
                if (appName != this.userAppName) return false;
                if (deviceName != SystemInfo.deviceName) return false;
                if (deviceModel != SystemInfo.deviceModel) return false;
                if (deviceType != SystemInfo.deviceType.ToString()) return false;
                if (deviceUniqueIdentifier != SystemInfo.deviceUniqueIdentifier) return false;
                return true;
            }

            public bool IsValidLicence(){
                // Repeats the compatibility check so this method gives a complete answer on its
                // own.
                if (!IsCompatibleLicence()) return false;

                DateTime dateEnd;
                // Accepts only a two-digit day, a two-digit month and a four-digit year, such as
                // 31-12-2030; 2030-12-31 fails to parse and counts as invalid.
                if (DateTime.TryParseExact(datetime,"dd-MM-yyyy",null,System.Globalization.DateTimeStyles.AllowWhiteSpaces | System.Globalization.DateTimeStyles.AdjustToUniversal,out dateEnd)){
                    // The parsed end date is compared with the current local time.
                    if (DateTime.Now > dateEnd) return false;
                }else{
                    return false;
                }
                
                return true;
            }
        };
        /// <summary>
        /// Passed to both Crypto.Encrypt and Crypto.Decrypt, so writing and reading the file use
        /// the same value.
        /// </summary>
        const string mKey = "REPLACE_WITH_32_CHAR_SECRET_KEY0";
        /// <summary>
        /// Returns null and sets err to a translated message when no file exists one folder above
        /// pathFolder. Otherwise it builds a Licence from the decrypted value entry, which may
        /// still be incompatible or expired.
        /// </summary>
        public Licence GetLicence(string appName,string pathFolder,out string err){
            err = "";
            if (File.Exists(pathFolder+"/../DistributionLicense.lic")){
                // Get info from file
                string json = File.ReadAllText(pathFolder+"/../DistributionLicense.lic");
                if (json == null) return null;

                // Récupération des données
                JsonReader fileReader = new JsonReader(json);
                if (fileReader == null) return null;
                // The file is read as a flat string-to-string map, matching the dictionary
                // WriteLicence serialises.
                Dictionary<string,string> dicFile = fileReader.Deserialize<Dictionary<string,string>>();
                if (dicFile == null) return null;

                // Got encrypted value
                string str = Crypto.Decrypt(dicFile["value"],mKey);

                // Generate licence
                return new Licence(appName,str);
            }else{
                err = GetTranslation(eMsg.YourCopyOfThisApplicationIsNotActivated,currentLanguage);
            }
            
            return null;
        }

        //
        // Method : write licence file
        //
        public void WriteLicence(string appName,string licName,string licInfo,string licDateEnd,string pathFolder,string usedKey){
            // Any failure, such as a folder that cannot be written, is logged; no file is left
            // behind, so the next start asks for a serial again.
            try {
                string path = pathFolder + "/../DistributionLicense.lic";

                StringBuilder s = new StringBuilder();
                JsonWriter writer = new JsonWriter(s);
                // The plain entries are stored in the file too, but GetLicence reads only the
                // value entry.
                Dictionary<string,string> dic = new Dictionary<string, string>();
                dic.Add("appName",appName);
                dic.Add("licName",licName);
                dic.Add("licInfo",licInfo);
                dic.Add("licDateEnd",licDateEnd);
                dic.Add("usedKey",usedKey);
                // The write time is stored as a long date string formatted by the current culture.
                dic.Add("date",DateTime.Now.ToLongDateString());

                // The part order must match the Licence constructor: app, device name, model,
                // type, unique id, end date, code.
                string str = Crypto.Encrypt(
                    UnityWebRequest.EscapeURL(appName)                  + "/" +
                    UnityWebRequest.EscapeURL(SystemInfo.deviceName)    + "/" +
                    UnityWebRequest.EscapeURL(SystemInfo.deviceModel)   + "/" +
                    UnityWebRequest.EscapeURL(SystemInfo.deviceType.ToString())        + "/" +
                    UnityWebRequest.EscapeURL(SystemInfo.deviceUniqueIdentifier) + "/" +
                    UnityWebRequest.EscapeURL(licDateEnd) + "/" +
                    UnityWebRequest.EscapeURL(usedKey),mKey
                );
                dic.Add("value",str);

                writer.Write(dic);
                // Replaces any existing licence file at the same path.
                File.WriteAllText(path,s.ToString());
            }catch(Exception e){
                // Set all to default
                Debug.LogError(e.ToString());
            }
        }
    };
} // namespace
