/*
 * Defines the JSON shapes sent as tracking events: an envelope with an event name, a tag string
 * and a form_fields payload, plus payload classes that all extend a base holding the _campaign
 * key. A caller fills one payload class and assigns it to FormFields. Because that property is
 * typed object, Json.NET writes the payload by its runtime type, so the derived fields appear
 * under form_fields.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CustomerApp.Model
{
    public class EventTrackingModel
    {
        public EventTrackingModel()
        {
        }

        [JsonProperty("event")]
        public string Event { get; set; }

        [JsonProperty("tags")]
        public string Tags { get; set; }

        /// <summary>
        /// Typed object, so any payload class (or any other object) can be assigned; nothing here
        /// limits it to FormFieldMasterModel subclasses.
        /// </summary>
        [JsonProperty("form_fields")]
        public object FormFields { get; set; }
    }

    public class FormFieldMasterModel
    {
        public FormFieldMasterModel()
        {
        }

        [JsonProperty("_campaign")]
        public string Campaign { get; set; }
    }

    public class EventPageViewModel : FormFieldMasterModel
    {
        public EventPageViewModel()
        {
        }

        [JsonProperty("menu")]
        public string Menu { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("tags")]
        public string Tags { get; set; }
    }

    public class EventEducationModel : FormFieldMasterModel
    {
        public EventEducationModel()
        {
        }

        /// <summary>
        /// Keys such as this one and Room-rate are written exactly as spelled in the attribute,
        /// hyphens and case included. The property is nullable, so under default settings an unset
        /// age serializes as JSON null.
        /// </summary>
        [JsonProperty("child-age")]
        public long? ChildAge { get; set; }

        [JsonProperty("parent-age")]
        public long? ParentAge { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }
    }

    public class EventMedicalModel : FormFieldMasterModel
    {
        public EventMedicalModel()
        {
        }

        [JsonProperty("Room-rate")]
        public long? RoomRate { get; set; }

        [JsonProperty("age")]
        public long? Age { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }
    }

    public class EventAccidentModel : FormFieldMasterModel
    {
        public EventAccidentModel()
        {
        }

        [JsonProperty("occupation-group")]
        public string OccupationGroup { get; set; }

        [JsonProperty("occupation")]
        public string Occupation { get; set; }

        [JsonProperty("age")]
        public long? Age { get; set; }
    }

    public class EventEloanModel : FormFieldMasterModel
    {
        public EventEloanModel()
        {
        }

        [JsonProperty("name-id")]
        public string nameId { get; set; }

        /// <summary>
        /// The new modifier hides the base Campaign with a separate property under the same
        /// _campaign key. A value set through a FormFieldMasterModel reference goes to the base
        /// property, not to this one.
        /// </summary>
        [JsonProperty("_campaign")]
        public new string Campaign { get; set; }
    }
}
