// Stand-in for the JSchema of Newtonsoft.Json.Schema, whose licence (AGPL or paid) keeps it out of this
// program. It holds only what JsonSchemaGenerationManager, Namespace.jsonFile and orderjson use: a schema
// object whose keywords are set one by one and written out as JSON Schema (draft-04) through Newtonsoft.Json.
// A JSchema put into a JObject is carried by a JSchemaToken, so it stays the same schema and is written as it
// is when the document is written.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema
{
    [Flags]
    public enum JSchemaType
    {
        None = 0,
        String = 1,
        Number = 2,
        Integer = 4,
        Boolean = 8,
        Object = 16,
        Array = 32,
        Null = 64
    }

    public class JSchema
    {
        public string Title;
        public string Description;
        public JSchemaType? Type;
        public string Format;
        public JToken Default;
        public double? Minimum;
        public double? Maximum;
        public bool ExclusiveMinimum;
        public bool ExclusiveMaximum;
        public long? MinimumItems;
        public long? MaximumItems;
        public bool AllowAdditionalProperties = true;
        public bool AllowAdditionalItems = true;
        public IDictionary<string, JSchema> Properties = new Dictionary<string, JSchema>();
        public IList<string> Required = new List<string>();
        public IList<JSchema> Items = new List<JSchema>();
        public IList<JSchema> AllOf = new List<JSchema>();
        public IList<JToken> Enum = new List<JToken>();
        public IDictionary<string, JToken> ExtensionData = new Dictionary<string, JToken>();

        public static implicit operator JToken(JSchema schema)
        {
            return new JSchemaToken(schema);
        }

        public static explicit operator JSchema(JToken token)
        {
            return ((JSchemaToken)token).Schema;
        }

        public void WriteTo(JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JToken> data in ExtensionData)
            {
                writer.WritePropertyName(data.Key);
                data.Value.WriteTo(writer);
            }
            if (Title != null) { writer.WritePropertyName("title"); writer.WriteValue(Title); }
            if (Description != null) { writer.WritePropertyName("description"); writer.WriteValue(Description); }
            if (Type != null) { writer.WritePropertyName("type"); WriteType(writer, Type.Value); }
            if (Format != null) { writer.WritePropertyName("format"); writer.WriteValue(Format); }
            if (Default != null) { writer.WritePropertyName("default"); Default.WriteTo(writer); }
            if (Enum.Count > 0)
            {
                writer.WritePropertyName("enum");
                writer.WriteStartArray();
                foreach (JToken value in Enum) value.WriteTo(writer);
                writer.WriteEndArray();
            }
            if (Minimum != null) { writer.WritePropertyName("minimum"); writer.WriteValue(Minimum.Value); }
            if (ExclusiveMinimum) { writer.WritePropertyName("exclusiveMinimum"); writer.WriteValue(true); }
            if (Maximum != null) { writer.WritePropertyName("maximum"); writer.WriteValue(Maximum.Value); }
            if (ExclusiveMaximum) { writer.WritePropertyName("exclusiveMaximum"); writer.WriteValue(true); }
            if (MinimumItems != null) { writer.WritePropertyName("minItems"); writer.WriteValue(MinimumItems.Value); }
            if (MaximumItems != null) { writer.WritePropertyName("maxItems"); writer.WriteValue(MaximumItems.Value); }
            if (Items.Count == 1) { writer.WritePropertyName("items"); Items[0].WriteTo(writer); }
            if (Items.Count > 1) WriteList(writer, "items", Items);
            if (!AllowAdditionalItems) { writer.WritePropertyName("additionalItems"); writer.WriteValue(false); }
            if (Properties.Count > 0)
            {
                writer.WritePropertyName("properties");
                writer.WriteStartObject();
                foreach (KeyValuePair<string, JSchema> property in Properties)
                {
                    writer.WritePropertyName(property.Key);
                    property.Value.WriteTo(writer);
                }
                writer.WriteEndObject();
            }
            if (Required.Count > 0)
            {
                writer.WritePropertyName("required");
                writer.WriteStartArray();
                foreach (string name in Required) writer.WriteValue(name);
                writer.WriteEndArray();
            }
            if (!AllowAdditionalProperties) { writer.WritePropertyName("additionalProperties"); writer.WriteValue(false); }
            if (AllOf.Count > 0) WriteList(writer, "allOf", AllOf);
            writer.WriteEndObject();
        }

        public override string ToString()
        {
            System.IO.StringWriter text = new System.IO.StringWriter();
            JsonTextWriter writer = new JsonTextWriter(text);
            writer.Formatting = Formatting.Indented;
            WriteTo(writer);
            writer.Flush();
            return text.ToString();
        }

        private static void WriteList(JsonWriter writer, string keyword, IList<JSchema> schemas)
        {
            writer.WritePropertyName(keyword);
            writer.WriteStartArray();
            foreach (JSchema schema in schemas) schema.WriteTo(writer);
            writer.WriteEndArray();
        }

        private static void WriteType(JsonWriter writer, JSchemaType type)
        {
            List<string> names = new List<string>();
            foreach (JSchemaType flag in System.Enum.GetValues(typeof(JSchemaType)))
            {
                if (flag != JSchemaType.None && (type & flag) == flag) names.Add(flag.ToString().ToLowerInvariant());
            }
            if (names.Count == 1)
            {
                writer.WriteValue(names[0]);
                return;
            }
            writer.WriteStartArray();
            foreach (string name in names) writer.WriteValue(name);
            writer.WriteEndArray();
        }
    }

    /// <summary>
    /// the token that carries a JSchema inside a JObject and writes it
    /// </summary>
    public class JSchemaToken : JObject
    {
        public readonly JSchema Schema;

        public JSchemaToken(JSchema schema)
        {
            Schema = schema;
        }

        /// <summary>
        /// The converters argument is ignored here and the carried schema is written in place of
        /// any properties, whereas JObject.WriteTo passes its converters on when it writes each
        /// property value.
        /// </summary>
        public override void WriteTo(JsonWriter writer, params JsonConverter[] converters)
        {
            Schema.WriteTo(writer);
        }
    }
}
