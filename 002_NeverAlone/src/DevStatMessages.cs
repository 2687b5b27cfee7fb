/*
 * Defines the JSON messages exchanged with the dev-stats server. Each concrete type sets its
 * command in its constructor. Its ToJSON() builds an empty JSON object, adds its own fields, then
 * calls the base ToJSON(ref obj), which adds version, command, username, machine name and platform
 * and returns the text. FromJSON(ref obj) reads the same keys back through the same chain, passing
 * 0 or an empty string alongside each key.
 */
using UnityEngine;

public class DevStatMessages
{
    /// <summary>
    /// This is a class-level constant. Each Message also carries its own version field, set to the
    /// same value and overwritten by FromJSON.
    /// </summary>
    public const int version = 2; // need to know this to make sure we know how to handle the incoming message

    public class Message
    {
        public string username;
        public string machinename;
        public int platform;

        public int version = 2;
        public string command = string.Empty;

        public Message()
        {
            // Username and machine name come from the process environment; platform stays 0 unless
            // the caller sets it.
            username = System.Environment.UserName;
            machinename = System.Environment.MachineName;
        }

        public virtual string ToJSON()
        {
            // The base message produces an empty string, so only subclasses that override this
            // emit any JSON.
            return string.Empty;
        }

        public virtual string ToJSON(ref JSONObject obj)
        {
            // Subclasses call this with their own fields already added; the shared fields go into
            // the same object before it is turned into text.
            obj.AddField("version", version);
            obj.AddField("command", command);
            
            obj.AddField("username", username);
            obj.AddField("machinename", machinename);
            
            obj.AddField("platform", platform);

            return obj.ToString();
        }

        public virtual void FromJSON(string str)
        {
            JSONObject obj = new JSONObject(str);
            FromJSON(ref obj);
        }

        public virtual void FromJSON(ref JSONObject obj)
        {
            version = JSONUtil.GetInt(obj, "version", 0);
            command = JSONUtil.GetString(obj, "command", string.Empty);

            username = JSONUtil.GetString(obj, "username", string.Empty);
            machinename = JSONUtil.GetString(obj, "machinename", string.Empty);

            platform = JSONUtil.GetInt(obj, "platform", 0);
        }
    }

    public class BrowseMessage : Message
    {
        public BrowseMessage()
            : base()
        {
            command = "Browse";
        }

        public override string ToJSON()
        {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);

            return ToJSON(ref obj);
        }

        /// <summary>
        /// Parsing from text does nothing for this type. A caller holding a JSONObject can still
        /// use the inherited FromJSON(ref obj).
        /// </summary>
        public override void FromJSON(string str)
        {
            // we intentionally do not support this
        }
    }

    public class BrowseResponseMessage : Message
    {
        public BrowseResponseMessage()
            : base()
        {
            command = "BrowseResponse";
        }

        public override string ToJSON()
        {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);

            return ToJSON(ref obj);
        }

        public override void FromJSON(string str)
        {
            // we intentionally do not support this
        }
    }

    public abstract class SceneSaveLoadMessage : Message
    {
        public string scenename;
        public int duration;

        protected SceneSaveLoadMessage()
        {
        }

        public override string ToJSON()
        {
            // Scene name and duration are added before the common fields. SceneSaveMessage and
            // SceneLoadMessage differ only in their command string.
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            obj.AddField("scenename", scenename);
            obj.AddField("duration", duration);
            return ToJSON(ref obj);
        }

        /// <summary>
        /// Text parsing does nothing here, but FromJSON(ref obj) below reads both scene fields
        /// after the common ones.
        /// </summary>
        public override void FromJSON(string str)
        {
            // unimplemented
        }

        public override void FromJSON(ref JSONObject obj)
        {
            base.FromJSON(ref obj);
            scenename = JSONUtil.GetString(obj, "scenename", string.Empty);
            duration = JSONUtil.GetInt(obj, "duration", 0);
        }
    }

    public class SceneSaveMessage : SceneSaveLoadMessage
    {
        public SceneSaveMessage()
        {
            command = "SceneSave";
        }
    }

    public class SceneLoadMessage : SceneSaveLoadMessage
    {
        public SceneLoadMessage()
        {
            command = "SceneLoad";
        }
    }

    public class ExceptionMessage : Message
    {
        /*
            ExceptionMessage
            =======================================
            message - str - the exception message
            callstack - str - the exception callstack (lines delimited by |)
            buildnumber - str - the game build number
            scenename - str - the active scene name
        */

        public string message;
        public string callstack;
        public string buildnumber;
        public string scenename;

        public ExceptionMessage()
            : base()
        {
            command = "Exception";
        }

        public override string ToJSON()
        {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            obj.AddField("message", message);
            // Newlines in the stack trace become "|", so "a\nb" is sent as "a|b". The field itself
            // is rewritten, so after this call callstack no longer holds newlines.
            callstack = callstack.Replace("\n", "|");
            obj.AddField("callstack", callstack);
            obj.AddField("buildnumber", buildnumber);
            obj.AddField("scenename", scenename);

            return ToJSON(ref obj);
        }

        public override void FromJSON(ref JSONObject obj)
        {
            base.FromJSON(ref obj);
            message = JSONUtil.GetString(obj, "message", string.Empty);
            
            callstack = JSONUtil.GetString(obj, "callstack", string.Empty);
            // we really aren't using this for anything right now, but if we wanted to do something with it we would need to do it here and unpack it
            callstack = callstack.Replace("|", "\n");

            buildnumber = JSONUtil.GetString(obj, "buildnumber", string.Empty);
            scenename = JSONUtil.GetString(obj, "scenename", string.Empty);
        }
    }

    public class FrameRateMessage : Message
    {
        public int levelIndex;
        public int position;
        public int framerate;
        public int buildnumber;


        public FrameRateMessage()
            : base()
        {
            command = "Framerate";
        }

        public override string ToJSON()
        {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            // The key is written in lower case as "levelindex", and FromJSON reads the same
            // spelling.
            obj.AddField("levelindex", levelIndex);
            obj.AddField("position", position);
            obj.AddField("framerate", framerate);
            obj.AddField("buildnumber", buildnumber);

            return ToJSON(ref obj);
        }

        public override void FromJSON(ref JSONObject obj)
        {
            base.FromJSON(ref obj);
            levelIndex = JSONUtil.GetInt(obj, "levelindex", 0);
            position = JSONUtil.GetInt(obj, "position", 0);
            framerate = JSONUtil.GetInt(obj, "framerate", 0);
            buildnumber = JSONUtil.GetInt(obj, "buildnumber", 0);
        }
    }

}
