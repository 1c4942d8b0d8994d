/*
 * Defines the JSON shapes that command replies are read into: one class per command, each adding
 * its own payload fields to the shared base class, plus Session and Metadata for nested data.
 * Newtonsoft.Json maps each key named in a JsonProperty attribute onto an internal property; it
 * reads these only because the attribute opts a non-public member in. Many replies carry the same
 * Session object, and several pair it with a licenseIndex. Every string, list and object property
 * starts non-null, so a reply that omits a key leaves an empty string, an empty list or a fresh
 * instance rather than null.
 */
using Pribedex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace bridavex.Command.Model
{
    /// <summary>
    /// Holds the scan results: the runtime, agent and console paths, whether the agent and the
    /// console are active, the version and the device key. A bool key missing from the JSON reads
    /// as false.
    /// </summary>
    internal class CommandResponseScanRuntime : CommandResponseBase
    {
        [JsonProperty("runtimePath")]
        internal string RuntimePath { set; get; } = string.Empty;

        [JsonProperty("isActiveConsole")]
        internal bool IsActiveConsole { set; get; }

        [JsonProperty("isActiveAgent")]
        internal bool IsActiveAgent { set; get; }

        [JsonProperty("agentPath")]
        internal string AgentPath { set; get; } = string.Empty;

        [JsonProperty("consolePath")]
        internal string ConsolePath { set; get; } = string.Empty;

        [JsonProperty("version")]
        internal string Version { set; get; } = string.Empty;

        [JsonProperty("deviceKey")]
        internal string DeviceKey { set; get; } = string.Empty;
    }

    /// <summary>
    /// Adds no fields, so everything this reply reports comes from the members of
    /// CommandResponseBase.
    /// </summary>
    internal class CommandResponseValidateInput : CommandResponseBase
    {
    }

    internal class CommandResponseGetRuntimeInformation : CommandResponseBase
    {
        [JsonProperty("version")]
        internal string Version { set; get; } = string.Empty;
    }

    internal class CommandResponseValidateRuntime : CommandResponseBase
    {
        [JsonProperty("isValid")]
        internal bool IsValid { set; get; }
    }

    internal class CommandResponsePing : CommandResponseBase
    {
    }

    /// <summary>
    /// Session is built up front, so code that reads Session.AccessToken from a reply with no
    /// session key gets an empty string rather than a NullReferenceException.
    /// </summary>
    internal class CommandResponseAuthentication : CommandResponseBase
    {
        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseGetAuthNFormSetting : CommandResponseBase
    {
        [JsonProperty("key")]
        internal string Key { set; get; } = string.Empty;

        [JsonProperty("process")]
        internal string Process { set; get; } = string.Empty;

        /// <summary>
        /// When reading, Newtonsoft falls back to a case-insensitive key match, so both "Args" and
        /// "args" fill this property; serialising writes "Args".
        /// </summary>
        [JsonProperty("Args")]
        internal string Args { set; get; } = string.Empty;
    }

    internal class CommandResponseDeauthentication : CommandResponseBase
    {
    }

    internal class CommandResponseGetAccessToken : CommandResponseBase
    {
        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseAuthorization : CommandResponseBase
    {
        /// <summary>
        /// A missing licenseIndex reads as 0, which looks the same as an explicit zero.
        /// </summary>
        [JsonProperty("licenseIndex")]
        internal int LicenseIndex { set; get; }

        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseDeauthorization : CommandResponseBase
    {
    }

    internal class CommandResponseReauthorization : CommandResponseBase
    {
        [JsonProperty("licenseIndex")]
        internal int LicenseIndex { set; get; }

        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseAuthNAndAuthZ : CommandResponseBase
    {
        [JsonProperty("licenseIndex")]
        internal int LicenseIndex { set; get; }

        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseGetAuthNAndAuthZFormSetting : CommandResponseBase
    {
        [JsonProperty("key")]
        internal string Key { set; get; } = string.Empty;

        [JsonProperty("process")]
        internal string Process { set; get; } = string.Empty;

        [JsonProperty("args")]
        internal string Args { set; get; } = string.Empty;
    }

    internal class CommandResponseExportSeedFile : CommandResponseBase
    {
        [JsonProperty("content")]
        internal string Content { set; get; } = string.Empty;
    }

    internal class CommandResponseImportActivationFile : CommandResponseBase
    {
        [JsonProperty("licenseIndex")]
        internal int LicenseIndex { set; get; }

        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseExportDeactivationFile : CommandResponseBase
    {
        [JsonProperty("content")]
        internal string Content { set; get; } = string.Empty;
    }

    internal class CommandResponseValidateTrialFile : CommandResponseBase
    {
        [JsonProperty("trialNumber")]
        internal int TrialNumber { set; get; }

        [JsonProperty("licenseName")]
        internal string LicenseName { set; get; } = string.Empty;

        [JsonProperty("termUnit")]
        internal string TermUnit { set; get; } = string.Empty;

        /// <summary>
        /// Both dates default to the moment the object is constructed, so a reply without them
        /// yields a start and end at almost the same instant rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty("licenseStartAt")]
        internal DateTime LicenseStartAt { set; get; } = DateTime.Now;

        [JsonProperty("licenseEndAt")]
        internal DateTime LicenseEndAt { set; get; } = DateTime.Now;
    }

    internal class CommandResponseImportTrialFile : CommandResponseBase
    {
        [JsonProperty("licenseIndex")]
        internal int LicenseIndex { set; get; }

        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseCheckLicenseToken : CommandResponseBase
    {
    }

    internal class CommandResponseBorrowLicense : CommandResponseBase
    {
    }

    internal class CommandResponseReturnLicense : CommandResponseBase
    {
    }

    internal class CommandResponseGetSessions : CommandResponseBase
    {
        /// <summary>
        /// An absent sessions key leaves an empty list, so callers can iterate without a null check
        /// and see Count 0.
        /// </summary>
        [JsonProperty("sessions")]
        internal List<Session> Sessions { set; get; } = new List<Session>();
    }

    internal class CommandResponseGetSessionByTemporaryKey : CommandResponseBase
    {
        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseGetSessionByTemporaryKeyAndApplicationId : CommandResponseBase
    {
        [JsonProperty("licenseIndex")]
        internal int LicenseIndex { set; get; }

        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseGetSessionByDeveloperKeyAndApplicationId : CommandResponseBase
    {
        [JsonProperty("licenseIndex")]
        internal int LicenseIndex { set; get; }

        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseGetSessionBySessionId : CommandResponseBase
    {
        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseGetSessionBySessionIdAndApplicationSetId : CommandResponseBase
    {
        [JsonProperty("licenseIndex")]
        internal int LicenseIndex { set; get; }

        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseGetSessionByServerUrl : CommandResponseBase
    {
        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseCreateSession : CommandResponseBase
    {
        [JsonProperty("session")]
        internal Session Session { set; get; } = new Session();
    }

    internal class CommandResponseDeleteSession : CommandResponseBase
    {
    }

    internal class CommandResponseDeleteSessionLicense : CommandResponseBase
    {
    }

    internal class CommandResponseGetLatestVersion : CommandResponseBase
    {
        [JsonProperty("latestVersion")]
        internal string LatestVersion { set; get; } = string.Empty;
    }

    internal class CommandResponseGetUpdaterSetting : CommandResponseBase
    {
        /// <summary>
        /// Defaults to true, so a reply that omits isNeedUpdate reports that an update is needed;
        /// only an explicit false clears it. The JSON key isNeedUpdate fills the property named
        /// IsNeedUpdater.
        /// </summary>
        [JsonProperty("isNeedUpdate")]
        internal bool IsNeedUpdater { set; get; } = true;

        [JsonProperty("key")]
        internal string Key { set; get; } = string.Empty;

        [JsonProperty("process")]
        internal string Process { set; get; } = string.Empty;

        [JsonProperty("args")]
        internal string Args { set; get; } = string.Empty;
    }

    /// <summary>
    /// A plain key/value string pair; both parts are empty until read from JSON.
    /// </summary>
    internal class Metadata
    {
        [JsonProperty("key")]
        internal string Key { set; get; } = string.Empty;

        [JsonProperty("value")]
        internal string Value { set; get; } = string.Empty;
    }

    /// <summary>
    /// Session state shared by most replies: identifiers, the token pair, expiry, server, device,
    /// the signed-in user and the attached licenses. ExpiresIn and ExpiredAt are each read directly
    /// from the JSON; neither is computed from the other.
    /// </summary>
    internal class Session
    {
        [JsonProperty("expiresIn")]
        internal int ExpiresIn { set; get; }

        [JsonProperty("sessionId")]
        internal string SessionId { set; get; } = string.Empty;

        [JsonProperty("temporaryKey")]
        internal string TemporaryKey { set; get; } = string.Empty;

        [JsonProperty("filePath")]
        internal string FilePath { set; get; } = string.Empty;

        [JsonProperty("accessToken")]
        internal string AccessToken { set; get; } = string.Empty;

        [JsonProperty("refreshToken")]
        internal string RefreshToken { set; get; } = string.Empty;

        /// <summary>
        /// Without an expiredAt key this stays at the creation instant, so a later comparison with
        /// DateTime.Now finds it already in the past.
        /// </summary>
        [JsonProperty("expiredAt")]
        internal DateTime ExpiredAt { set; get; } = DateTime.Now;

        [JsonProperty("serverUrl")]
        internal string ServerUrl { set; get; } = string.Empty;

        [JsonProperty("deviceKey")]
        internal string DeviceKey { set; get; } = string.Empty;

        /// <summary>
        /// The JSON key sessionType fills the property Type.
        /// </summary>
        [JsonProperty("sessionType")]
        internal string Type { set; get; } = string.Empty;

        [JsonProperty("user")]
        internal PribedexUser User { set; get; } = new PribedexUser();

        /// <summary>
        /// An absent licenses key leaves an empty list rather than null.
        /// </summary>
        [JsonProperty("licenses")]
        internal List<PribedexLicense> Licenses { set; get; } = new List<PribedexLicense>();
    }
}
