/*
 * Data shapes for cloud basket and part requests and replies, serialized with Json.NET under fixed
 * lowercase names. A basket request nests each part as data[].relationships.part.data.id. A delete
 * request lists basket item ids with a meta.page block, and the error and part classes map service
 * replies. Constructors create every nested object property, so a new request serializes complete
 * and callers only set ids and descriptions.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    /// <summary>
    /// Request body for removing basket items: a list of item references plus paging meta.
    /// </summary>
    public class EDPDeleteBasket
    {
        public EDPDeleteBasket()
        {
            Data = new List<EDPDeleteBasketItem>();
            Meta = new EDPBasketMeta();
        }

        [JsonProperty(PropertyName = "data")]
        public List<EDPDeleteBasketItem> Data { get; set; }

        [JsonProperty(PropertyName = "meta")]
        public EDPBasketMeta Meta { get; set; }
    }

    /// <summary>
    /// Body for adding parts; each entry serializes like
    /// {"type":"basketitems","attributes":{"count":1,"description":""},"relationships":{"part":{"data":{"id":"42","type":"parts"}}}}.
    /// </summary>
    public class EDPBasket
    {
        public EDPBasket()
        {
            Data = new List<EDPBasketItem>();
        }

        [JsonProperty(PropertyName = "data")]
        public List<EDPBasketItem> Data { get; set; }
    }

    public class EDPBasketMeta
    {
        public EDPBasketMeta()
        {
            Page = new EDPBasketPage();
        }

        [JsonProperty(PropertyName = "page")]
        public EDPBasketPage Page { get; set; }
    }

    /// <summary>
    /// All three paging values stay 0 unless set, since they have no constructor defaults.
    /// </summary>
    public class EDPBasketPage
    {
        [JsonProperty(PropertyName = "offset")]
        public int Offset { get; set; }

        [JsonProperty(PropertyName = "limit")]
        public int Limit { get; set; }

        [JsonProperty(PropertyName = "total")]
        public int Total { get; set; }
    }

    public class EDPDeleteBasketItem
    {
        public EDPDeleteBasketItem()
        {
            Id = string.Empty;
        }

        /// <summary>
        /// Get-only with a constant, so Json.NET writes it but never takes a value for it from
        /// input; the same holds for the other constant type and count properties.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get => "basketitems"; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
    }

    public class EDPBasketItem
    {
        public EDPBasketItem()
        {
            Attributes = new EDPItemAttributes();
            Relationships = new EDPItemRelationships();
        }

        [JsonProperty(PropertyName = "type")]
        public string Type { get => "basketitems"; }

        [JsonProperty(PropertyName = "attributes")]
        public EDPItemAttributes Attributes { get; set; }

        [JsonProperty(PropertyName = "relationships")]
        public EDPItemRelationships Relationships { get; set; }
    }

    public class EDPItemAttributes
    {
        public EDPItemAttributes()
        {
            Description = string.Empty;
        }

        /// <summary>
        /// Fixed at 1; the count cannot be changed per item.
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public int Count { get => 1; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
    }

    public class EDPItemRelationships
    {
        public EDPItemRelationships()
        {
            Part = new EDPItemPart();
        }

        [JsonProperty(PropertyName = "part")]
        public EDPItemPart Part { get; set; }
    }

    public class EDPItemPart
    {
        public EDPItemPart()
        {
            Data = new EDPItemData();
        }

        [JsonProperty(PropertyName = "data")]
        public EDPItemData Data { get; set; }
    }

    public class EDPItemData
    {
        public EDPItemData()
        {
            Id = string.Empty;
        }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get => "parts"; }
    }

    /// <summary>
    /// Error reply body: a list of status and title pairs, left empty when the reply has none.
    /// </summary>
    public class EDPErrors
    {
        public EDPErrors()
        {
            Errors = new List<EDPError>();
        }

        [JsonProperty(PropertyName = "errors")]
        public List<EDPError> Errors { get; set; }
    }

    public class EDPError
    {
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
    }

    public class EDPPartResponse
    {
        public EDPPartResponse()
        {
            Data = new EDPPartData();
        }

        [JsonProperty(PropertyName = "data")]
        public EDPPartData Data { get; set; }
    }

    public class EDPPartData
    {
        public EDPPartData()
        {
            Attributes = new EDPPartAttributes();
        }

        /// <summary>
        /// Settable, unlike the constant types on the request classes, because it is read from a
        /// reply.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "attributes")]
        public EDPPartAttributes Attributes { get; set; }
    }

    /// <summary>
    /// PartId and PartVersion stay 0 when the reply leaves out partid or part_version.
    /// </summary>
    public class EDPPartAttributes
    {
        [JsonProperty(PropertyName = "partid")]
        public int PartId { get; set; }

        [JsonProperty(PropertyName = "partnr")]
        public string PartNumber { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "part_version")]
        public int PartVersion { get; set; }
    }
}
