// Stand-in for Defective Studios' JSONObject: a JSON value (null, string, number, bool, object or
// array) kept as a tree; an object keeps its fields in order, a repeated name included. Text is
// parsed and printed by System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    // The values of an array, or of an object's fields (their names in the same order).
    public List<JSONObject> list = new List<JSONObject>();
    public string str;
    public float n;
    public bool b;
    readonly List<string> m_keys = new List<string>();
    double m_number;

    public JSONObject() { }

    public JSONObject(Type t) { type = t; }

    // Parses the text; an empty text gives an empty array, a text that is no JSON logs an error
    // and gives a null value.
    public JSONObject(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            type = Type.ARRAY;
            return;
        }
        try
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(text, options))
                Read(doc.RootElement);
        }
        catch (JsonException e)
        {
            Debug.LogError("JSONObject: cannot parse JSON: " + e.Message);
            type = Type.NULL;
            list.Clear();
            m_keys.Clear();
        }
    }

    JSONObject(JsonElement e) { Read(e); }

    void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    m_keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                SetNumber(e.GetDouble());
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = e.GetBoolean();
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    void SetNumber(double value)
    {
        type = Type.NUMBER;
        m_number = value;
        n = (float)value;
    }

    static JSONObject Number(double value)
    {
        var o = new JSONObject();
        o.SetNumber(value);
        return o;
    }

    // ---- building ----

    // A null value becomes an object when a field is added, an array when a value is added.
    public void AddField(string name, JSONObject obj)
    {
        if (type == Type.NULL)
            type = Type.OBJECT;
        if (type != Type.OBJECT)
        {
            Debug.LogError("JSONObject: AddField on a " + type + " value");
            return;
        }
        m_keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    public void AddField(string name, string val) { AddField(name, val == null ? new JSONObject() : new JSONObject(Type.STRING) { str = val }); }
    public void AddField(string name, int val) { AddField(name, Number(val)); }
    public void AddField(string name, float val) { AddField(name, Number(val)); }
    public void AddField(string name, bool val) { AddField(name, new JSONObject(Type.BOOL) { b = val }); }

    public void Add(JSONObject obj)
    {
        if (type == Type.NULL)
            type = Type.ARRAY;
        if (type != Type.ARRAY)
        {
            Debug.LogError("JSONObject: Add on a " + type + " value");
            return;
        }
        list.Add(obj ?? new JSONObject());
    }

    public void Add(int val) { Add(Number(val)); }
    public void Add(float val) { Add(Number(val)); }

    // ---- reading ----

    public bool HasField(string name) { return type == Type.OBJECT && m_keys.Contains(name); }

    // The first field of that name, or null.
    public JSONObject GetField(string name)
    {
        if (type == Type.OBJECT)
        {
            int i = m_keys.IndexOf(name);
            if (i >= 0)
                return list[i];
        }
        return null;
    }

    // Sets field from the named string field; false (field untouched) if there is none.
    public bool GetField(ref string field, string name)
    {
        JSONObject o = GetField(name);
        if (o == null || o.type != Type.STRING)
            return false;
        field = o.str;
        return true;
    }

    // Sets field from the named number field; false (field untouched) if there is none.
    public bool GetField(ref uint field, string name)
    {
        JSONObject o = GetField(name);
        if (o == null || o.type != Type.NUMBER)
            return false;
        field = (uint)o.m_number;
        return true;
    }

    public JSONObject this[string name] { get { return GetField(name); } }
    public JSONObject this[int index] { get { return list[index]; } }

    // A missing value (null) reads as false.
    public static implicit operator bool(JSONObject o) { return o != null; }

    // ---- printing ----

    public string Print(bool pretty = false)
    {
        var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            Write(writer);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    public override string ToString() { return Print(); }

    void Write(Utf8JsonWriter w)
    {
        switch (type)
        {
            case Type.OBJECT:
                w.WriteStartObject();
                for (int i = 0; i < list.Count; ++i)
                {
                    w.WritePropertyName(m_keys[i]);
                    list[i].Write(w);
                }
                w.WriteEndObject();
                break;
            case Type.ARRAY:
                w.WriteStartArray();
                foreach (JSONObject o in list)
                    o.Write(w);
                w.WriteEndArray();
                break;
            case Type.STRING:
                w.WriteStringValue(str);
                break;
            case Type.NUMBER:
                if (m_number == Math.Floor(m_number) && Math.Abs(m_number) < 9e15)
                    w.WriteNumberValue((long)m_number);
                else if (m_number == (float)m_number)
                    w.WriteNumberValue((float)m_number);
                else
                    w.WriteNumberValue(m_number);
                break;
            case Type.BOOL:
                w.WriteBooleanValue(b);
                break;
            default:
                w.WriteNullValue();
                break;
        }
    }
}
