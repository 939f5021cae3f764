/*
 * Plain data classes that Newtonsoft.Json maps to and from the content API's JSON, plus two enums
 * of status codes. Request bodies and answers share shapes through inheritance: TranslationJob
 * extends CreateJob with a job's id, status and references, CreateRequestFileAndKeyValue adds a
 * word count to CreateRequestFile, and SupportAsset repeats CreateSupportAsset. List answers come
 * wrapped: a class with an _embedded member holds a list class, which holds the items, so
 * providers are read as TranslationProvider.Embedded.Providers. Members without JsonProperty rely
 * on the serializer matching names without regard to case when reading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenbeRio.Common.Models;
using Newtonsoft.Json;

namespace SyneRex.ContentApi.Models
{
    /// <summary>
    /// Bodies and answers of the content API, with the members that the add-on reads and writes.
    /// </summary>
    public class Token
    {
        /// <summary>
        /// The API's key is snake_case; the underscore keeps name matching from finding
        /// AccessToken, so without this attribute the token would stay null.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

    public class CreateJob
    {
        public string JobName { get; set; }
        public string Description { get; set; }
        public string PoReference { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so a job built without a due date holds DateTime.MinValue, and
        /// that value is what gets serialized.
        /// </summary>
        public DateTime DueDate { get; set; }
        public string CustomData { get; set; }
        public bool ShouldQuote { get; set; }
        public string ProviderId { get; set; }
        public string ConnectorName { get; set; }
        public string ConnectorVersion { get; set; }
        public string ServiceType { get; set; }
        public ExtendedMetadata ExtendedMetadata { get; set; }
        public Labels Labels { get; set; }
    }

    /// <summary>
    /// Reading a job answer into this type fills both the inherited create members and these four.
    /// </summary>
    public class TranslationJob : CreateJob
    {
        public string JobId { get; set; }
        public string StatusCode { get; set; }
        public string ProviderReference { get; set; }
        public string GlobalTrackingId { get; set; }
    }

    public class Provider
    {
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
    }

    public class TranslationProvider
    {
        /// <summary>
        /// Maps the wrapper key _embedded; TranslationRequest and TranslationStatusUpdate use the
        /// same mapping, each over its own list class.
        /// </summary>
        [JsonProperty("_embedded")]
        public ProviderList Embedded { get; set; }
    }

    public class ProviderList
    {
        public List<Provider> Providers { get; set; }
    }

    public class CreateRequestFile
    {
        public string RequestName { get; set; }
        public string SourceNativeId { get; set; }
        public string SourceNativeLanguageCode { get; set; }
        public List<string> TargetNativeLanguageCodes { get; set; }
        public List<string> TargetNativeIds { get; set; }
        public string FmsFileId { get; set; }
    }

    public class CreateRequestFileAndKeyValue : CreateRequestFile
    {
        /// <summary>
        /// An int, so an unset count is sent as 0.
        /// </summary>
        public int WordCount { get; set; }
    }

    public class CreateRequestKeyValue { }

    public class CreateSourceContent { }

    public class SourceContentKeyValue { }

    public class CreateRequestUpdateTM { }

    public class TranslationContent { }

    public class Request
    {
        public string RequestId { get; set; }
        public string RequestName { get; set; }
        public string StatusCode { get; set; }
        public string SourceNativeId { get; set; }
        public string TargetNativeId { get; set; }
        public string TargetNativeLanguageCode { get; set; }
    }

    public class TranslationRequest
    {
        [JsonProperty("_embedded")]
        public RequestList Embedded { get; set; }
    }

    public class RequestList
    {
        public List<Request> Requests { get; set; }
    }

    public class SourceFile
    {
        public string JobId { get; set; }
        public string Filename { get; set; }
        public string Filetype { get; set; }
        public string FileId { get; set; }
        public string FmsSASToken { get; set; }
        public string FmsUploadUrl { get; set; }
        public string FmsPostMultipartUrl { get; set; }
    }

    public class CreateSupportAsset
    {
        public string SourceNativeLanguageCode { get; set; }
        public List<string> TargetNativeLanguageCodes { get; set; }
        public string FmsFileId { get; set; }
    }

    public class SupportAsset : CreateSupportAsset
    {
    }

    public class StatusUpdate
    {
        public string UpdateId { get; set; }
        public string JobId { get; set; }
        public List<string> RequestIds { get; set; }
        public string StatusCode { get; set; }
        public DateTime UpdateTime { get; set; }
        /// <summary>
        /// Nullable, so an answer without the flag reads as null rather than false.
        /// </summary>
        public bool? HasError { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class TranslationStatusUpdate
    {
        [JsonProperty("_embedded")]
        public StatusUpdateList Embedded { get; set; }
    }

    public class StatusUpdateList
    {
        public List<StatusUpdate> StatusUpdates { get; set; }
    }

    public class Listener
    {
        public string ListenerId { get; set; }
    }

    /// <summary>Job status codes; the EnumMember value is the code the API sends.</summary>
    public enum JobStatusCodeEnum
    {
        /// <summary>
        /// Member names differ from the codes in places (New is CREATED), so compare or store codes
        /// by the EnumMember value, not by the member name.
        /// </summary>
        [EnumMember(Value = "CREATED")] New,
        [EnumMember(Value = "SUBMITTED")] Submitted,
        [EnumMember(Value = "APPROVED")] Approved,
        [EnumMember(Value = "IN_PROGRESS")] InProgress,
        [EnumMember(Value = "COMPLETED")] Completed,
        [EnumMember(Value = "DISCARDED")] Discarded,
        [EnumMember(Value = "CANCELLED")] Cancelled
    }

    /// <summary>Request status codes; the EnumMember value is the code the API sends.</summary>
    public enum RequestStatusCodeEnum
    {
        /// <summary>
        /// SUBMITTED, COMPLETED and CANCELLED also occur among job codes, but AWARDED and the
        /// ACCEPTED codes exist only here, so a request code must be read into this enum rather
        /// than JobStatusCodeEnum.
        /// </summary>
        [EnumMember(Value = "SUBMITTED")] Submitted,
        [EnumMember(Value = "AWARDED")] Awarded,
        [EnumMember(Value = "ACCEPTED")] Accepted,
        [EnumMember(Value = "ACCEPTED_WITH_QUOTE")] AcceptedWithQuote,
        [EnumMember(Value = "REQUIRES_APPROVAL")] RequiresApproval,
        [EnumMember(Value = "COMPLETED")] Completed,
        [EnumMember(Value = "COMPLETED_WITH_WARNINGS")] CompletedWithWarnings,
        [EnumMember(Value = "REJECTED")] Rejected,
        [EnumMember(Value = "CANCELLED")] Cancelled
    }
}
