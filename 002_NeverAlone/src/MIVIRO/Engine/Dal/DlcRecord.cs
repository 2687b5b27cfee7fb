namespace Miviro.Engine.Dal
{
    /// <summary>
    /// Represents a record in the DLC manifest.
    /// </summary>
    public struct DlcRecord
    {
        /// <summary>
        /// Represents an invalid DLC ID (used as a placeholder for an item
        /// which should never be accessed).
        /// </summary>
        public const int s_invalidId = 0;

        // The JSON key names used in the DLC manifest.
        private const string s_dlcIdKey = "dlcId";
        private const string s_assetBundleFileNameKey = "assetBundleFileName";
        private const string s_sceneNamesKey = "sceneNames";

        // The data.
        private uint m_dlcIdValue;
        private string m_assetBundleFileNameValue;
        private string[] m_sceneNamesValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Miviro.Engine.Dal.DlcRecord"/> struct.
        /// </summary>
        /// <param name="jsonObject">The JSONObject from which to construct the DLC record.</param>
        public DlcRecord(JSONObject jsonObject)
            : this()
        {
            FromJsonObject(jsonObject);
        }

        /// <summary>
        /// Gets the DLC ID.
        /// </summary>
        /// <value>The DLC ID.</value>
        public uint DlcId
        {
            get { return m_dlcIdValue; }
            private set { m_dlcIdValue = value; }
        }

        /// <summary>
        /// Gets the name of the asset bundle file to load for this DLC.
        /// </summary>
        /// <value>The name of the asset bundle file.</value>
        public string AssetBundleFileName
        {
            get { return m_assetBundleFileNameValue; }
            private set { m_assetBundleFileNameValue = value; }
        }

        /// <summary>
        /// Gets the scene names associated with this DLC.
        /// </summary>
        /// <value>The scene names.</value>
        public string[] SceneNames
        {
            get { return m_sceneNamesValue; }
            private set { m_sceneNamesValue = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Miviro.Engine.Dal.DlcRecord"/> struct from a JSONObject.
        /// </summary>
        /// <param name="jsonObject">The JSONObject from which to construct the DLC record.</param>
        private void FromJsonObject(JSONObject jsonObject)
        {
            // A field missing from the JSON leaves its default, so the ID stays 0, which is
            // s_invalidId.
            jsonObject.GetField(ref m_dlcIdValue, s_dlcIdKey);
            jsonObject.GetField(ref m_assetBundleFileNameValue, s_assetBundleFileNameKey);
            JSONObject jsonSceneNamesObject = jsonObject.GetField(s_sceneNamesKey);
            // Throws if sceneNames is absent; every manifest entry needs that array.
            m_sceneNamesValue = new string[jsonSceneNamesObject.list.Count];
            for (int i = 0; i < jsonSceneNamesObject.list.Count; i++)
            {
                m_sceneNamesValue[i] = jsonSceneNamesObject.list[i].str;
            }

        }
    }
}
