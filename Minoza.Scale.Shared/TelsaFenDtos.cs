/*
 * Data shapes of the TelsaFen back-office API, as the scale reads and sends them (the generated
 * DTOs beside ITelsaFenClient). The enums of labels, items and departments are the local model's,
 * so the sync copies them as they are.
 */
using Minoza.Scale.Data;

namespace Minoza.Scale.Shared
{
    /// <summary>
    /// Both names hold 0, so either one gives deviceType=0 when cast for the query.
    /// </summary>
    public enum DeviceType
    {
        Scale = 0,
        scale = Scale
    }

    public class ScaleLabelDto
    {
        public int ExternalId { get; set; }
        public string Description { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        /// <summary>
        /// Starts as an empty list, so a label whose JSON has no items property still has a
        /// collection to loop over.
        /// </summary>
        public ICollection<ScaleLabelItemDto> Items { get; set; } = new List<ScaleLabelItemDto>();
    }

    public class ScaleLabelItemDto
    {
        public string Condition { get; set; }
        public int FontSize { get; set; }
        public int Height { get; set; }
        public string Content { get; set; }
        public int Width { get; set; }
        public string Description { get; set; }
        public string Font { get; set; }
        public LabelFontStyle FontStyle { get; set; }
        public bool IsMainItem { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public ItemType Type { get; set; }
        public int MaxChars { get; set; }
        public int MaxRows { get; set; }
        public int RowHeight { get; set; }
    }

    public class ScaleDepartmentDto
    {
        public int ExternalId { get; set; }
        public string Description { get; set; }
        public CustomerScreenType CustomerScreenType { get; set; }
    }

    public class ScaleGroupDto
    {
        public int ExternalId { get; set; }
        public int DepartmentId { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public bool IsSelfServiceGroup { get; set; }
    }

    public class ScaleArticleDto
    {
        public int ExternalId { get; set; }
        public string Description { get; set; }
        public decimal SellingPrice { get; set; }
        /// <summary>
        /// DepartmentId, ScaleLabelId and ParentProductId may be null, while ProductGroupId is 0
        /// when the JSON lacks it.
        /// </summary>
        public int? DepartmentId { get; set; }
        public int ProductGroupId { get; set; }
        /// <summary>
        /// Plu is a long, so codes beyond the int range fit.
        /// </summary>
        public long Plu { get; set; }
        public int? ScaleLabelId { get; set; }
        /// <summary>"KG" for a product sold by weight, anything else per piece.</summary>
        public string Unit { get; set; }
        public int DaysOfExpiration { get; set; }
        public string Allergens { get; set; }
        public string AllergensTracks { get; set; }
        public string Ingredients { get; set; }
        public int? ParentProductId { get; set; }
        public string ImagePath { get; set; }
    }

    public class ScalePromotionDto
    {
        public int ExternalId { get; set; }
        public string FileName { get; set; }
        public int DepartmentId { get; set; }
    }

    /// <summary>
    /// ScalePresetDto and ScaleImageDto have no properties, so the items of those lists deserialize
    /// to empty objects whatever the server sends.
    /// </summary>
    public class ScalePresetDto
    {
    }

    public class ScaleImageDto
    {
    }

    /// <summary>
    /// With no properties, this and the two request types below serialize to {}, which is the whole
    /// body that UpdatePrice, Login and Refresh send.
    /// </summary>
    public class UpdateArticlePrice
    {
    }

    public class LoginRequest
    {
    }

    public class RefreshTokenRequest
    {
    }

    /// <summary>
    /// Sent by RegisterAsync; PollAsync sends only the DeviceId.
    /// </summary>
    public class DeviceRegistrationRequest
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
    }

    public class DeviceRegistrationPollRequest
    {
        public string DeviceId { get; set; }
    }

    /// <summary>
    /// Has no named members; XmlAsync sends whatever number a JobType value holds.
    /// </summary>
    public enum JobType
    {
    }

    public class Job
    {
    }

    public class FileParameter
    {
        /// <summary>
        /// FileName and ContentType may stay null; UploadAsync then names the part "file" and sets
        /// no content type on it.
        /// </summary>
        public FileParameter(System.IO.Stream data, string fileName = null, string contentType = null)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public System.IO.Stream Data { get; }
        public string FileName { get; }
        public string ContentType { get; }
    }

    public class ApiException : Exception
    {
        /// <summary>
        /// The status and response text are appended to the message: status 409 with text x gives a
        /// message ending in "Status: 409", then "Response: " and x on the following lines.
        /// StatusCode and Response keep both apart for callers that check the status.
        /// </summary>
        public ApiException(string message, int statusCode, string response)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + response)
        {
            StatusCode = statusCode;
            Response = response;
        }

        public int StatusCode { get; }
        public string Response { get; }
    }
}
