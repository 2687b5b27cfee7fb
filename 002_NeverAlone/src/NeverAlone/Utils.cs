/*
 * Static helpers used across the game: reading HTTP status codes from WWW responses, parsing query
 * strings and digit text, walking Unity transform hierarchies, and building slash-separated
 * hierarchy paths. Most component lookups scan GetComponents<Component>() and test each entry with
 * 'is' or IsAssignableFrom, so the requested type may be an interface as well as a component
 * class. The child and ancestor searches are built by recursion over these single-object lookups.
 * The methods keep no state of their own, so they can be called in any order.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace NeverAlone
{
    public static class Utils
    {
        /// <summary>
        /// Reads the status line from the "STATUS" response header and hands it to
        /// ParseResponseCode. When the headers or that key are absent it logs an error and returns
        /// 0, so callers should treat 0 as "no code".
        /// </summary>
        public static int GetResponseCode(WWW request)
        {
            int code = 0;
            if (request.responseHeaders == null)
            {
                Debug.LogError("no response headers.");
            }
            else
            {
                if (!request.responseHeaders.ContainsKey("STATUS"))
                {
                    Debug.LogError("response headers has no STATUS.");
                }
                else
                {
                    code = ParseResponseCode(request.responseHeaders["STATUS"]);
                }
            }
            return code;
        }


        /// <summary>
        /// Takes the second space-separated token as the code: "HTTP/1.1 404 Not Found" splits into
        /// four parts and yields 404. Fewer than three parts, such as "HTTP/1.1 200", log an error
        /// and give 0. A non-numeric token also gives 0, because TryParse sets its out value to 0
        /// on failure.
        /// </summary>
        public static int ParseResponseCode(string statusLine)
        {
            int code = 0;
            string[] components = statusLine.Split(' ');
            if (components.Length < 3)
            {
                Debug.LogError("invalid response status: " + statusLine);
            }
            else
            {
                if (!int.TryParse(components[1], out code))
                {
                    Debug.LogError("invalid response code: " + components[1]);

                }
            }
            return code;
        }

        /// <summary>
        /// Returns null when no object with the tag is found, and also when the tagged object has
        /// no T. If several objects share the tag, only the one FindGameObjectWithTag returns is
        /// checked.
        /// </summary>
        public static T FindObjectWithTag<T>(string tag) where T : Component
        {
            GameObject go = GameObject.FindGameObjectWithTag(tag);
            if (go == null) return null;
            return go.GetComponent<T>();
        }

        /// <summary>
        /// A zero-size bounds counts as empty: an empty b2 is ignored, and an empty b1 is replaced
        /// by b2 instead of being grown, which keeps the origin from being pulled into the result.
        /// For example, with b1 empty at (0,0,0) and b2 centred at (10,0,0) with size 2, b1 becomes
        /// b2 rather than bounds stretching from 0 to 11.
        /// </summary>
        public static void EncapsulateOrInit(ref Bounds b1, Bounds b2)
        {
            if (b2.size.sqrMagnitude == 0) {
                return;
            }
            if (b1.size.sqrMagnitude == 0) {
                b1.center = b2.center;
                b1.size = b2.size;
            } else {
                b1.Encapsulate(b2);
            }
        }

        /// <summary>
        /// Keeps every digit character and drops everything else, including signs and decimal
        /// points, then parses the joined digits. So "a1-2b3" becomes 123, "-5" becomes 5 and "2.5"
        /// becomes 25. No digits at all, or a digit run too large for int, returns def.
        /// </summary>
        public static int TrimToInt(string s, int def)
        {
            string n = string.Empty;
            int outval;
            char[] chars = s.ToCharArray();

            for (int i = 0; i < chars.Length; ++i)
            {
                if (System.Char.IsDigit(chars[i]))
                {
                    n += chars[i];
                }
            }

            if (int.TryParse(n, out outval))
            {
                return outval;
            }
            return def;
        }

        /// <summary>
        /// Returns the index of the lowest set bit among bits 0 to 30; a mask value of 20 (binary
        /// 10100) gives 2. A mask with none of those bits set also gives 0, the same result as a
        /// mask whose only bit is layer 0.
        /// </summary>
        public static int FirstLayerSet(this LayerMask mask)
        {
            for (int i = 0; i < 31; ++i) {
                if ((mask.value & (1 << i)) == (1 << i)) {
                    return i;
                }
            }
            return 0;
        }


        /// <summary>
        /// Splits on '&amp;' and then on '=', and URL-unescapes both key and value. A key
        /// containing '[' is cut at the bracket and collects its values in a List&lt;string&gt;, so
        /// "ids[]=1&amp;ids[]=2&amp;name=x" gives ids -&gt; ["1","2"] and name -&gt; "x". A
        /// bracketed key whose earlier value was a plain string replaces it with a new list, and a
        /// later plain key overwrites any list.
        /// </summary>
        public static Dictionary<string, System.Object> ParseQueryString(string query)
        {
            Dictionary<string, System.Object> entries = new Dictionary<string, System.Object>();
            var parts = query.Split('&');
            foreach (var p in parts)
            {
                var keyValueParts = p.Split('=');
                string key = WWW.UnEscapeURL(keyValueParts[0]);
                string value = WWW.UnEscapeURL(keyValueParts[1]);

                int bracketIndex = key.IndexOf('[');
                if (bracketIndex != -1)
                {
                    key = key.Substring(0, bracketIndex);
                    System.Object val = null;
                    if (entries.TryGetValue(key, out val) && val is List<string>)
                    {
                        (val as List<string>).Add(value.ToString());
                    } else {
                        List<string> array = new List<string>();
                        array.Add(value.ToString());
                        entries[key] = array;
                    }
                }
                else
                {
                    entries[key] = value;
                }
            }
            return entries;
        }


        /// <summary>
        /// Draws the rectangle's four edges with Gizmos in the XY plane at z = 0, since each
        /// Vector2 is converted to a Vector3. The corners are walked max, (max.x,min.y), min,
        /// (min.x,max.y), so the lines close into a loop.
        /// </summary>
        public static void DrawGizmoRect(Rect r, Color c)
        {
            Gizmos.color = c;
            Vector2 rmin = r.min;
            Vector2 rmax = r.max;
            Vector2 UL = new Vector2(rmin.x, rmax.y);
            Vector2 UR = new Vector2(rmax.x, rmin.y);
            Gizmos.DrawLine(UL, rmax);
            Gizmos.DrawLine(rmax, UR);
            Gizmos.DrawLine(UR, rmin);
            Gizmos.DrawLine(rmin, UL);
        }

        public static WWW FileToWWW(FileInfo f)
        {
            return new WWW(FileToUrl(f));
        }

        /// <summary>
        /// The walk starts from y's parent, so x is never its own ancestor: IsAncestorOf(a, a) is
        /// false.
        /// </summary>
        public static bool IsAncestorOf(Transform x, Transform y)
        {
            // test if x is an ancestor of y
            var t = y;
            while ((t = t.parent) != null) {
                if (t == x) {
                    return true;
                }
            }
            return false;
        }

        [System.Obsolete("dropping the 'safe' suffix. use GetComponent<T>")]
        public static T GetComponentSafe<T>(Transform t) where T : class
        {
            // Forwards to GetComponent<T>(Component) and gives the same result.
            return GetComponent<T>(t);
        }

        /// <summary>
        /// Checks t itself first, then defers to GetAncestor for the parent chain. A null t returns
        /// null here.
        /// </summary>
        public static T GetAncestorIncludeSelf<T>(Transform t) where T : class
        {
            var currentT = t;
            if (currentT == null) return null;
            var self = GetComponent<T>(currentT);
            if (self != null) return self;
            return GetAncestor<T>(currentT);
        }

        /// <summary>
        /// Climbs one parent per recursive call and returns the nearest ancestor holding a T,
        /// excluding t itself. Reaching the root without a match gives null.
        /// </summary>
        public static T GetAncestor<T>(Transform t) where T : class
        {
            var parent = t.parent;
            if (parent == null) return null;
            var comp = GetComponent<T>(parent);
            if (comp != null) return comp;
            return GetAncestor<T>(parent);
        }


        /// <summary>
        /// Returns the first network interface, in the order GetAllNetworkInterfaces lists them,
        /// whose physical address string is non-empty and does not start with "0000".
        /// PhysicalAddress.ToString gives the hex digits without separators. Returns null when no
        /// interface qualifies.
        /// </summary>
        public static string GetMacAddress()
        {
            var nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

            foreach (var nic in nics)
            {
                var mac =  nic.GetPhysicalAddress();
                var addr = mac.ToString();
                if (!string.IsNullOrEmpty(addr.ToString()) && !addr.StartsWith("0000")) {
                    return addr.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Goes through the GameObject's transform to the Component overload.
        /// </summary>
        public static T GetComponent<T>(GameObject go) where T : class
        {
            return GetComponent<T>(go.transform);
        }

        /// <summary>
        /// Scans every component on the same GameObject and returns the first that is a T, in
        /// GetComponents order; testing with 'is' lets T be an interface. A Transform argument is
        /// used directly and any other component through its transform, which leads to the same
        /// GameObject either way.
        /// </summary>
        public static T GetComponent<T>(Component comp) where T : class
        {
            Transform t = comp is Transform ? comp as Transform : comp.transform;
            foreach (var c in t.GetComponents<Component>())
            {
                if (c is T) { 
                    return c as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Non-generic form of GetComponent&lt;T&gt;: IsAssignableFrom matches the type itself, its
        /// subclasses, and any class implementing it when it is an interface type.
        /// </summary>
        public static object GetComponent(Type type, Component comp)
        {
            Transform t = comp is Transform ? comp as Transform : comp.transform;
            foreach (var c in t.GetComponents<Component>())
            {
                if (type.IsAssignableFrom(c.GetType())) { 
                    return c;
                }
            }
            return null;
        }


        /// <summary>
        /// Same scan as GetComponent&lt;T&gt;, but collects every match. When nothing matches it
        /// returns an empty array, never null.
        /// </summary>
        public static T[] GetComponents<T>(Component comp) where T : class
        {
            List<T> arr = new List<T>();
            Transform t = comp is Transform ? comp as Transform : comp.transform;
            foreach (var c in t.GetComponents<Component>())
            {
                if (c is T)
                {
                    arr.Add(c as T);
                }
            }
            return arr.ToArray();
        }

        // ie, Pushbutton and IPushbutton - with concrete type keeping Required collection happy
        public static Component AddIfMissing(Type concreteType, Component targetObject)
        {
            return AddIfMissing(concreteType, concreteType, targetObject.gameObject);
        }
        public static Component AddIfMissing(Type concreteType, GameObject targetObject)
        {
            return AddIfMissing(concreteType, concreteType, targetObject);
        }
        public static Component AddIfMissing(Type interfaceType, Type concreteType, Component targetObject)
        {
            return AddIfMissing(interfaceType, concreteType, targetObject.gameObject);
        }
        /// <summary>
        /// Returns the first existing component assignable to interfaceType and adds concreteType
        /// only when none is found, so repeated calls do not stack duplicates. The overloads
        /// without interfaceType pass concreteType for both roles.
        /// </summary>
        public static Component AddIfMissing(Type interfaceType, Type concreteType, GameObject targetObject)
        {
            foreach (var comp in targetObject.GetComponents<Component>())
            {
                if (interfaceType.IsAssignableFrom(comp.GetType())) {
                    return comp;
                }
            }
            return targetObject.AddComponent(concreteType);
        }

        public static T AddIfMissing<T>(GameObject c) where T : Component
        {
            return AddIfMissing<T, T>(c);
        }
        public static I AddIfMissing<I, T>(GameObject c) where T : Component, I where I : class
        {
            I comp = GetComponent<I>(c);
            if (comp == null)
            {
                comp = (I)((object)c.AddComponent<T>());
            }
            return comp;
        }


        /// <summary>
        /// Depth-first search that excludes t itself. Each child is tested, then that child's whole
        /// subtree, before moving to the next sibling, so a deep match under the first child wins
        /// over a shallow match under the second.
        /// </summary>
        public static T GetComponentInChildren<T>(Transform t) where T : class
        {
            foreach (Transform child in t)
            {
                T comp;
                if ((comp = GetComponent<T>(child)) != null)
                    return comp;
                if ((comp = GetComponentInChildren<T>(child)) != null)
                    return comp;
            }
            return null;
        }

        /// <summary>
        /// Tests only the immediate children, in hierarchy order, and skips t itself.
        /// </summary>
        public static T GetComponentInDirectChildren<T>(Transform t) where T : class
        {
            T comp = null;
            foreach (Transform child in t)
            {
                if ((comp = GetComponent<T>(child)) != null)
                    return comp;
            }
            return null;
        }

        /// <summary>
        /// Gathers with maxDepth 1, so the result holds t's own components (depth 0) followed by
        /// those on its direct children.
        /// </summary>
        public static T[] GetComponentsInDirectChildren<T>(Transform t) where T : class
        {
            List<T> comps = new List<T>();
            GetComponentsInChildren(t, comps, 1);
            return comps.ToArray();
        }
        /// <summary>
        /// Passing int.MaxValue as maxDepth means no depth limit. t's own components come first,
        /// then each child's subtree in turn.
        /// </summary>
        public static T[] GetComponentsInChildren<T>(Transform t) where T : class
        {
            List<T> comps = new List<T>();
            GetComponentsInChildren(t, comps, int.MaxValue);
            return comps.ToArray();
        }

        static void GetComponentsInChildren<T>(Transform t, List<T> comps, int maxDepth) where T : class
        {
            GetComponentsInChildren(t, comps, 0, maxDepth);
        }
        /// <summary>
        /// Adds t's matches, then recurses into the children with depth + 1 while depth is below
        /// maxDepth. comps is the one accumulator shared by every call.
        /// </summary>
        static void GetComponentsInChildren<T>(Transform t, List<T> comps, int depth, int maxDepth) where T : class
        {
            foreach (T comp in GetComponents<T>(t))
            {
                comps.Add(comp);
            }

            if (depth < maxDepth)
            {
                foreach (Transform child in t)
                {
                    if (depth < maxDepth)
                        GetComponentsInChildren(child, comps, depth + 1, maxDepth);
                }
            }
        }

        /// <summary>
        /// Scans every component that FindObjectsOfType(typeof(Component)) returns and picks the
        /// first that is a T, so interfaces work. Each call costs a pass over all those components.
        /// </summary>
        public static T FindObjectOfType<T>() where T : class
        {
            foreach (var c in UnityEngine.Object.FindObjectsOfType(typeof(Component)))
            {
                if (c is T) { 
                    return c as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan, but collects every match; returns an empty array when none match.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : class
        {
            List<T> arr = new List<T>();
            foreach (var c in UnityEngine.Object.FindObjectsOfType(typeof(Component)))
            {
                if (c is T)
                {
                    arr.Add(c as T);
                }
            }
            return arr.ToArray();
        }


        /// <summary>
        /// Trims s in place through ref, so the caller's variable holds the trimmed string
        /// afterwards. Null stays null and gives false; whitespace-only text becomes "" and gives
        /// false.
        /// </summary>
        public static bool NotEmpty(ref string s)
        {
            if (s == null) return false;
            s = s.Trim();
            return s.Length > 0;
        }

        public static string FileToUrl(FileInfo f)
        {
            return "file://" + f.FullName;
        }

        /// <summary>
        /// Cuts at the last '.', so "archive.tar.gz" gives "archive.tar" and ".hidden" gives "".
        /// Null or empty input comes back unchanged.
        /// </summary>
        public static string StripExt(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return fileName;
            int lastIndexOfExt = fileName.LastIndexOf(".");
            if (lastIndexOfExt == -1)
                return fileName;
            return fileName.Substring(0, lastIndexOfExt);
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one.
        /// BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so the file holds
        /// exactly b.
        /// </summary>
        public static void WriteBinary(FileInfo f, byte[] b)
        {
            BinaryWriter bw = new BinaryWriter(new FileStream(f.FullName, FileMode.Create, FileAccess.ReadWrite));
            bw.Write(b);
            bw.Flush();
            bw.Close();
        }

        /// <summary>
        /// Position and rotation are copied in world space, but scale is copied as localScale, so
        /// differing parent scales give the two objects different world sizes.
        /// </summary>
        public static void CopyTransform(Transform fromT, Transform toT)
        {
            toT.position = fromT.position;
            toT.localScale = fromT.localScale;
            toT.rotation = fromT.rotation;
        }

        public static string GetFullName(this Transform t) {
            return FullName(t);
        }

        public static string GetFullNameFrom(this Transform t, Transform root) {
            return FullNameFrom(t, root);
        }

        /// <summary>
        /// Builds the path up to the top of the hierarchy and makes sure it starts with a slash; a
        /// Player under World gives "/World/Player".
        /// </summary>
        public static string FullName(Transform t) {
            string ret = FullNameFrom(t, null);
            if (ret[0] != '/') {
                ret = ret.Insert(0, "/");
            }
            return ret.ToString();
        }

        /// <summary>
        /// Returns "" when t is root itself; otherwise returns the path from just below root down
        /// to t.
        /// </summary>
        public static string FullNameFrom(Transform t, Transform root) {
            if (t == root) {
                return string.Empty;
            }
            return FullNameFromSB(t, root).ToString();
        }

        /// <summary>
        /// Starts from t's name and prepends "parent/" at each step up; root's own name is left
        /// out. With R/A/B, FullNameFromSB(B, R) gives "A/B". If root is not an ancestor, the walk
        /// runs to the top and gives the full path without a leading slash.
        /// </summary>
        public static StringBuilder FullNameFromSB(Transform t, Transform root) {
            if (t == root) {
                return new StringBuilder();
            }
            StringBuilder sb = new StringBuilder(t.name);
            while ((t = t.parent) != null && t != root) {
                sb.Insert(0, "/").Insert(0, t.name);
            }
            return sb;
        }

        public static string FullName(GameObject g)
        {
            return FullName(g.transform);
        }
        public static string FullName(Component c)
        {
            return FullName(c.transform);
        }

        /// <summary>
        /// Sets the flags on go, then on every descendant by recursing through each child
        /// transform.
        /// </summary>
        public static void SetHideFlagsRecursively(GameObject go, HideFlags flags)
        {
            go.hideFlags = flags;

            foreach (var child in go.transform)
            {
                var t = child as Transform;
                Utils.SetHideFlagsRecursively(t.gameObject, flags);
            }
        }

        /// <summary>
        /// Assigns the layer to go and, through GetComponentsInChildren, to every descendant; that
        /// call also returns go's own transform. Inactive descendants change only when
        /// includeInactive is true.
        /// </summary>
        public static void SetLayerRecursively(GameObject go, int newLayer, bool includeInactive = false)
        {
            go.layer = newLayer;
            var comps = go.GetComponents<Transform>();
            if (comps.Length > 0) {
                for (int i = 0; i < comps.Length; ++i) {
                    comps[i].gameObject.layer = newLayer;
                }
            }
            comps = go.GetComponentsInChildren<Transform>(includeInactive);
            if (comps.Length > 0) {
                for (int i = 0; i < comps.Length; ++i) {
                    comps[i].gameObject.layer = newLayer; 
                }
            }
        }
    }
}
