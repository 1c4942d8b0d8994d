/*
 * Each licensing operation is wrapped as a JSON request sent over a local named pipe, and the
 * reply is turned into a typed response object. Every wrapper follows the same shape: build a
 * request model from its arguments, serialize it with Newtonsoft.Json, pass the text to Send, and
 * deserialize the reply only when it is non-empty. Send opens a new pipe connection for each call,
 * writes one line, reads until the other end closes, and reports any failure as an empty string,
 * so pipe exceptions never reach the wrappers. Any exception inside a wrapper is logged and
 * replaced by a default-constructed response. CheckSignature stands apart: it finds the runtime
 * executable beside a running agent process and checks its signature without using the pipe.
 */
using bridavex.Command.Model;
using BrabeVio;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Security.Principal;

namespace bridavex.Command
{
    /// <summary>
    /// Stateless: every member is static and no field is shared, so calls can come in any order and
    /// each runs on its own pipe connection. Nothing here remembers a session or token between
    /// calls, so callers must pass them back in each time.
    /// </summary>
    class CommandUtil
    {
        internal static CommandResponseScanRuntime ScanRuntime(string winUser, Version requiredVersion)
        {
            try
            {
                var requestVersion = string.Empty;
                // Version.ToString(3) throws ArgumentException when the version has fewer than
                // three components, such as new Version(3, 2); the catch below handles it, and the
                // default response comes back without anything being sent.
                if (requiredVersion != null)
                {
                    requestVersion = requiredVersion.ToString(3);
                }
                // Send never throws and never leaves jsonString null: after a connect, write or
                // read failure it has already logged the error and set the string to empty.
                Send(JsonConvert.SerializeObject(new CommandRequestScanRuntime() { WinUser=winUser, RequiredVersion= requestVersion }), out string jsonString);
                // An empty reply means the exchange failed or the runtime sent nothing;
                // deserialization is skipped and control falls through to the default response.
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseScanRuntime>(jsonString);
                }
            }
            catch (Exception ex)
            {
                // Exceptions caught here come from serialization, deserialization or argument
                // formatting, not from the pipe, because Send handles its own; only the message
                // text is logged, not the stack trace.
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            // On failure callers get a freshly constructed response rather than null, so the only
            // sign of failure is that its fields hold whatever the parameterless constructor sets.
            return new CommandResponseScanRuntime();
        }

        /// <summary>
        /// Unlike the other wrappers, this one takes a ready-made request model and serializes it
        /// as is, so the caller controls every field that is sent.
        /// </summary>
        internal static CommandResponseValidateInput ValidateInput(CommandRequestValidateInput request)
        {
            try
            {
                Send(JsonConvert.SerializeObject(request), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseValidateInput>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseValidateInput();
        }

        /// <summary>
        /// Sends only the server URL. This process makes no connection to that URL itself;
        /// everything it learns comes back in the deserialized response.
        /// </summary>
        internal static CommandResponsePing Ping(string serverUrl)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestPing() { ServerUrl = serverUrl }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponsePing>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponsePing();
        }


        /// <summary>
        /// Email, password, server URL and device key go into the request exactly as passed. This
        /// method neither checks nor transforms them, so empty or null values reach the runtime
        /// unchanged.
        /// </summary>
        internal static CommandResponseAuthentication Authentication(string email, string password, string serverUrl, string deviceKey)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestAuthentication() { ServerUrl = serverUrl, Email = email, Password = password, DeviceKey = deviceKey }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseAuthentication>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseAuthentication();
        }


        internal static CommandResponseGetAuthNFormSetting GetAuthNFormSetting(
            string serverUrl,
            string authenticationUrl,
            string firebaseApiKey,
            string title,
            string deviceKey,
            bool oldStyle = false,
            string copyright = null)
        {
            try
            {
                Send(
                    JsonConvert.SerializeObject(new CommandRequestGetAuthNFormSetting()
                    {
                        ServerUrl = serverUrl,
                        AuthenticationUrl = authenticationUrl,
                        FirebaseApiKey = firebaseApiKey,
                        Title = title,
                        DeviceKey = deviceKey,
                        OldStyle = oldStyle,
                        Copyright = copyright,
                    }),
                out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetAuthNFormSetting>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetAuthNFormSetting();
        }

        /// <summary>
        /// The request carries nothing but the server URL; no session id or token is included.
        /// </summary>
        internal static CommandResponseDeauthentication Deauthentication(string serverUrl)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestDeauthentication() { ServerUrl = serverUrl }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseDeauthentication>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseDeauthentication();
        }

        /// <summary>
        /// Builds the request from the session id and returns the runtime's answer as a
        /// CommandResponseGetAccessToken.
        /// </summary>
        internal static CommandResponseGetAccessToken GetAccessToken(string sessionId, string deviceKey)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestGetAccessToken() { SessionId = sessionId }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetAccessToken>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetAccessToken();
        }

        /// <summary>
        /// All eight arguments map one-to-one onto request properties, with no defaults. Order
        /// matters at call sites: sessionId, applicationId, developerKey and licenseType are all
        /// strings, so a swap would compile without complaint and send wrong values.
        /// </summary>
        internal static CommandResponseAuthorization Authorization(string sessionId, string applicationId, string developerKey, string licenseType, bool autoLogoutOnExit, string processName, string deviceKey, string serverUrl)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestAuthorization()
                {
                    ServerUrl = serverUrl,
                    SessionId = sessionId,
                    ApplicationId = applicationId,
                    DeveloperKey = developerKey,
                    LicenseType = licenseType,
                    AutoLogoutOnExit = autoLogoutOnExit,
                    ProcessName = processName,
                    DeviceKey = deviceKey
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseAuthorization>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseAuthorization();
        }

        /// <summary>
        /// The licenseToken argument is sent unchanged as LicenseToken.
        /// </summary>
        internal static CommandResponseDeauthorization Deauthorization(string licenseToken)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestDeauthorization() { LicenseToken = licenseToken }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseDeauthorization>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseDeauthorization();
        }

        /// <summary>
        /// Carries no session id or license token, only application, developer key and process
        /// details plus a device key. The device key defaults to an empty string rather than null,
        /// so omitting it sends "" to the runtime.
        /// </summary>
        internal static CommandResponseReauthorization Reauthorization(string applicationId, string developerKey, bool autoLogoutOnExit, string processName, string deviceKey = "")
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestReauthorization()
                {
                    ApplicationId = applicationId,
                    DeveloperKey = developerKey,
                    AutoLogoutOnExit = autoLogoutOnExit,
                    ProcessName = processName,
                    DeviceKey = deviceKey
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseReauthorization>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseReauthorization();
        }

        /// <summary>
        /// Sends the fields of Authentication and Authorization together in one round trip. It
        /// takes credentials instead of a session id, so no session has to be created first through
        /// CreateSession.
        /// </summary>
        internal static CommandResponseAuthNAndAuthZ AuthNAndAuthZ(
            string email,
            string password,
            string applicationId,
            string developerKey,
            string licenseType,
            bool autoLogoutOnExit,
            string processName,
            string serverUrl,
            string deviceKey)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestAuthNAndAuthZ()
                {
                    ServerUrl = serverUrl,
                    Email = email,
                    Password = password,
                    DeveloperKey = developerKey,
                    LicenseType = licenseType,
                    ApplicationId = applicationId,
                    AutoLogoutOnExit = autoLogoutOnExit,
                    ProcessName = processName,
                    DeviceKey = deviceKey
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseAuthNAndAuthZ>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseAuthNAndAuthZ();
        }

        internal static CommandResponseGetAuthNAndAuthZFormSetting GetAuthNAndAuthZFormSetting(
            string applicationId,
            string developerKey,
            bool autoLogoutOnExit,
            string processName,
            string trialFilePath,
            string serverUrl,
            string authenticationUrl,
            string firebaseApiKey,
            string title,
            string deviceKey,
            bool oldStyle = false,
            string copyright = null)
        {
            try
            {
                Send(
                    JsonConvert.SerializeObject(new CommandRequestGetAuthNAndAuthZFormSetting()
                    {
                        ServerUrl = serverUrl,
                        AuthenticationUrl = authenticationUrl,
                        FirebaseApiKey = firebaseApiKey,
                        Title = title,
                        DeveloperKey = developerKey,
                        ApplicationId = applicationId,
                        AutoLogoutOnExit = autoLogoutOnExit,
                        ProcessName = processName,
                        TrialFilePath = trialFilePath,
                        DeviceKey = deviceKey,
                        OldStyle = oldStyle,
                        Copyright = copyright,
                    }),
                out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetAuthNAndAuthZFormSetting>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetAuthNAndAuthZFormSetting();
        }

        /// <summary>
        /// Sends credentials, license type, device key and a token end time, plus optional metadata
        /// flattened from a dictionary into a list of key/value objects.
        /// </summary>
        internal static CommandResponseExportSeedFile ExportSeedFile(string applicationId, string developerKey, string licenseType, string email, string password, string deviceKey, DateTime tokenEndAt, Dictionary<string, string> metadata = null)
        {
            try
            {
                // The list is created even when no metadata is given, so the request always
                // carries a list, possibly empty, and never a null Metadata property.
                var metadataList = new List<Metadata>();

                if (metadata != null && metadata.Count > 0)
                {
                    // Each dictionary entry becomes one Metadata with the same key and value; for
                    // example {"seat": "3", "site": "A"} yields two entries. The source is a
                    // dictionary, so duplicate keys cannot occur.
                    foreach (var temp in metadata)
                    {
                        metadataList.Add(new Metadata() { Key = temp.Key, Value = temp.Value });
                    }
                }

                // tokenEndAt is passed through untouched, with no conversion of its DateTime Kind,
                // so the caller decides whether it is local or UTC time.
                Send(JsonConvert.SerializeObject(new CommandRequestExportSeedFile()
                {
                    ApplicationId = applicationId,
                    DeveloperKey = developerKey,
                    LicenseType = licenseType,
                    Email = email,
                    Password = password,
                    DeviceKey = deviceKey,
                    TokenEndAt = tokenEndAt,
                    Metadata = metadataList,
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseExportSeedFile>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseExportSeedFile();
        }

        /// <summary>
        /// The key parameter is sent as TemporaryKey. The activation file arrives as string
        /// content, so reading it from disk is the caller's job.
        /// </summary>
        internal static CommandResponseImportActivationFile ImportActivationFile(string key, string content, string applicationId, bool autoLogoutOnExit, string processName, string deviceKey)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestImportActivationFile()
                {
                    TemporaryKey = key,
                    Content = content,
                    ApplicationId = applicationId,
                    AutoLogoutOnExit = autoLogoutOnExit,
                    ProcessName = processName,
                    DeviceKey = deviceKey,
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseImportActivationFile>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseImportActivationFile();
        }

        /// <summary>
        /// Needs only the license token; no file is written by this method, and whatever the
        /// runtime produces comes back inside the response object.
        /// </summary>
        internal static CommandResponseExportDeactivationFile ExportDeactivationFile(string licenseToken)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestExportDeactivationFile()
                {
                    LicenseToken = licenseToken,
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseExportDeactivationFile>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseExportDeactivationFile();
        }

        /// <summary>
        /// Sends only the content and application id; unlike ImportTrialFile, no key, process,
        /// device or server details are included.
        /// </summary>
        internal static CommandResponseValidateTrialFile ValidateTrialFile(string content, string applicationId)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestValidateTrialFile()
                {
                    Content = content,
                    ApplicationId = applicationId,
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseValidateTrialFile>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseValidateTrialFile();
        }

        /// <summary>
        /// Same shape as ImportActivationFile, but it also sends serverUrl and names its key
        /// parameter temporaryKey.
        /// </summary>
        internal static CommandResponseImportTrialFile ImportTrialFile(string temporaryKey, string content, string applicationId, bool autoLogoutOnExit, string processName, string deviceKey, string serverUrl)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestImportTrialFile()
                {
                    TemporaryKey = temporaryKey,
                    Content = content,
                    ApplicationId = applicationId,
                    AutoLogoutOnExit = autoLogoutOnExit,
                    ProcessName = processName,
                    DeviceKey = deviceKey,
                    ServerUrl = serverUrl,
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseImportTrialFile>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseImportTrialFile();
        }

        /// <summary>
        /// The licenseToken argument is sent as LicenseToken, and the runtime's verdict comes back
        /// in the response.
        /// </summary>
        internal static CommandResponseCheckLicenseToken CheckLicenseToken(string licenseToken)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestCheckLicenseToken() { LicenseToken = licenseToken }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseCheckLicenseToken>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseCheckLicenseToken();
        }

        /// <summary>
        /// borrowEndAt goes out exactly as given; this method converts neither its time zone nor
        /// its Kind and does not compare it with the current time.
        /// </summary>
        internal static CommandResponseBorrowLicense BorrowLicense(string licenseToken, DateTime borrowEndAt)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestBorrowLicense() { LicenseToken = licenseToken, BorrowEndAt = borrowEndAt}), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseBorrowLicense>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseBorrowLicense();
        }

        /// <summary>
        /// Sends only the license token; the outcome is reported inside the returned response.
        /// </summary>
        internal static CommandResponseReturnLicense ReturnLicense(string licenseToken)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestReturnLicense() { LicenseToken = licenseToken }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseReturnLicense>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseReturnLicense();
        }

        /// <summary>
        /// Takes no arguments; the request model is sent with only the values its constructor sets.
        /// </summary>
        internal static CommandResponseGetSessions GetSessions()
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestGetSessions()), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetSessions>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetSessions();
        }

        /// <summary>
        /// Looks up a session by temporary key alone, the same key that CreateSession and the
        /// import methods send as TemporaryKey.
        /// </summary>
        internal static CommandResponseGetSessionByTemporaryKey GetSessionByTemporaryKey(string temporaryKey)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestGetSessionByTemporaryKey() { TemporaryKey = temporaryKey }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetSessionByTemporaryKey>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetSessionByTemporaryKey();
        }

        /// <summary>
        /// Narrows the temporary-key lookup to one application by sending both values in a single
        /// request.
        /// </summary>
        internal static CommandResponseGetSessionByTemporaryKeyAndApplicationId GetSessionByTemporaryKeyAndApplicationId(string temporaryKey, string applicationId)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestGetSessionByTemporaryKeyAndApplicationId() { TemporaryKey = temporaryKey, ApplicationId = applicationId }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetSessionByTemporaryKeyAndApplicationId>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetSessionByTemporaryKeyAndApplicationId();
        }

        /// <summary>
        /// Looks up a session by developer key and application id; no session id or token is
        /// needed.
        /// </summary>
        internal static CommandResponseGetSessionByDeveloperKeyAndApplicationId GetSessionByDeveloperKeyAndApplicationId(string developerKey, string applicationId)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestGetSessionByDeveloperKeyAndApplicationId() { DeveloperKey = developerKey, ApplicationId = applicationId }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetSessionByDeveloperKeyAndApplicationId>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetSessionByDeveloperKeyAndApplicationId();
        }

        /// <summary>
        /// Looks up a session directly by its id, the same value that GetAccessToken, Authorization
        /// and DeleteSession take.
        /// </summary>
        internal static CommandResponseGetSessionBySessionId GetSessionBySessionId(string sessionId)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestGetSessionBySessionId() { SessionId = sessionId }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetSessionBySessionId>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetSessionBySessionId();
        }
        /// <summary>
        /// Looks up a session by session id together with an application set id, both sent in one
        /// request.
        /// </summary>
        internal static CommandResponseGetSessionBySessionIdAndApplicationSetId GetSessionBySessionIdAndApplicationSetId(string sessionId, string applicationSetId)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestGetSessionBySessionIdAndApplicationSetId() { SessionId = sessionId, ApplicationSetId = applicationSetId }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetSessionBySessionIdAndApplicationSetId>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetSessionBySessionIdAndApplicationSetId();
        }
        internal static CommandResponseGetSessionByServerUrl GetSessionByServerUrl(string serverUrl)
        {
            try
            {
                // Assembly.GetExecutingAssembly() is the assembly that contains this class, so
                // ClientPath is the path of this library's file, not of the host executable that
                // loaded it.
                Send(JsonConvert.SerializeObject(new CommandRequestGetSessionByServerUrl()
                {
                    ClientPath = Assembly.GetExecutingAssembly().Location,
                    ServerUrl = serverUrl
                }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetSessionByServerUrl>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetSessionByServerUrl();
        }

        /// <summary>
        /// Registers a session from tokens obtained elsewhere. expiresIn and expiredAt are
        /// forwarded separately; neither is derived from or checked against the other here.
        /// </summary>
        internal static CommandResponseCreateSession CreateSession(string accessToken, int expiresIn, DateTime expiredAt, string refreshToken, string serverUrl, string deviceKey, string temporaryKey)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestCreateSession()
                {
                    TemporaryKey = temporaryKey,
                    AccessToken = accessToken,
                    ExpiresIn = expiresIn,
                    ExpiredAt = expiredAt,
                    RefreshToken = refreshToken,
                    ServerUrl = serverUrl,
                    DeviceKey = deviceKey
                }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseCreateSession>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseCreateSession();
        }

        /// <summary>
        /// Sends only the session id; any licenses tied to the session are left to the runtime, and
        /// DeleteSessionLicense handles a single one.
        /// </summary>
        internal static CommandResponseDeleteSession DeleteSession(string sessionId)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestDeleteSession() { SessionId = sessionId }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseDeleteSession>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseDeleteSession();
        }

        /// <summary>
        /// Removes one license token from one session, so both identifiers must belong together for
        /// the request to refer to anything.
        /// </summary>
        internal static CommandResponseDeleteSessionLicense DeleteSessionLicense(string sessionId, string licenseToken)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestDeleteSessionLicense() { SessionId = sessionId, LicenseToken = licenseToken }), out string jsonString);
                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseDeleteSessionLicense>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseDeleteSessionLicense();
        }

        /// <summary>
        /// Sends the application id and server URL; the version comparison, if any, happens outside
        /// this method.
        /// </summary>
        internal static CommandResponseGetLatestVersion GetLatestVersion(string applicationId, string serverUrl)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestGetLatestVersion()
                {
                    ApplicationId = applicationId,
                    ServerUrl = serverUrl,
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetLatestVersion>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetLatestVersion();
        }

        internal static CommandResponseGetUpdaterSetting GetUpdaterSetting(string applicationId, Version version, bool isConfirm, string serverUrl)
        {
            try
            {
                Send(JsonConvert.SerializeObject(new CommandRequestGetUpdaterSetting()
                {
                    ApplicationId = applicationId,
                    Version = version.ToString(3),
                    IsConfirm = isConfirm,
                    ServerUrl = serverUrl,
                }), out string jsonString);

                if (jsonString.Length > 0)
                {
                    return JsonConvert.DeserializeObject<CommandResponseGetUpdaterSetting>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return new CommandResponseGetUpdaterSetting();
        }

        /// <summary>
        /// Runs one request/reply exchange on a new connection: connect, write one line, read until
        /// the runtime closes its end, then close. The out parameter is set on every path, to the
        /// reply text or to an empty string after a logged failure, so the wrappers can test Length
        /// without a null check.
        /// </summary>
        private static void Send(string jsonStr, out string response)
        {
            // Declared outside the try so the finally block can close it even when construction
            // succeeded but Connect or the I/O failed.
            NamedPipeClientStream pipe = null;
            try
            {
                // Targets the pipe on the local machine ("."). InOut lets one handle carry both
                // request and reply, and the Impersonation level lets the runtime act under the
                // caller's Windows identity.
                pipe = new NamedPipeClientStream(".", "PribedexRuntimeService3", PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Impersonation);
                // Waits at most 1000 milliseconds for the runtime to accept. If nothing is
                // listening, Connect throws TimeoutException, which lands in the catch below and
                // produces an empty response.
                pipe.Connect(1000);

                StreamWriter sw = new StreamWriter(pipe);
                StreamReader sr = new StreamReader(pipe);
                // AutoFlush pushes the request into the pipe as soon as WriteLine returns. Without
                // it the text would sit in the writer's buffer while ReadToEnd waited for a reply,
                // and neither side would move on.
                sw.AutoFlush = true;
                // Default JsonConvert output contains no line breaks, because newlines inside
                // strings are escaped, so the request is exactly one line; Trim and the WriteLine
                // terminator keep it that way.
                sw.WriteLine(jsonStr.Trim());
                // ReadToEnd returns only after the runtime closes or disconnects its end, so the
                // whole reply arrives as one string. The 1000 ms limit above covers only the
                // connect step, not this read.
                response = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown, so the wrapper sees an empty reply and
                // returns its default response.
                Pribedex.SdkLog.WriteError(ex.Message);
                response = string.Empty;
            }
            finally
            {
                if (pipe != null)
                {
                    // Runs on success and on failure alike and ends the connection; the reader and
                    // writer wrap this same stream and are not used after this point.
                    pipe.Close();
                }
            }
        }

        /// <summary>
        /// Returns PribedexError when the agent process or the executable beside it is missing,
        /// PribedexSignatureError when verification fails, Succeed when it passes, and Failed when
        /// anything throws.
        /// </summary>
        internal static CommandStatus CheckSignature()
        {
            try
            {
                // Only processes with this exact name count. If several are running, only the
                // first one returned is used.
                var pribedexAgent = Process.GetProcessesByName("PribedexAgent3").ToList();
                if (pribedexAgent.Count == 0)
                {
                    return CommandStatus.PribedexError;
                }

                // Builds the executable path from the agent's folder: an agent running from folder
                // X gives X\PribedexRuntime3.exe. Reading MainModule can throw, for example across
                // users or between 32- and 64-bit processes; the catch then turns that into Failed
                // rather than PribedexError.
                string path = Path.Combine(Path.GetDirectoryName(pribedexAgent[0].MainModule.FileName), "PribedexRuntime3.exe");
                if (!File.Exists(path))
                {
                    return CommandStatus.PribedexError;
                }

                // A false result from DigitalSignature.Verify maps to PribedexSignatureError, while
                // an exception thrown by it reaches the catch and maps to Failed.
                if (!DigitalSignature.Verify(path))
                {
                    return CommandStatus.PribedexSignatureError;
                }

                return CommandStatus.Succeed;
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            // Reached only after an exception was caught; every normal path returns earlier.
            return CommandStatus.Failed;
        }

    }
}
