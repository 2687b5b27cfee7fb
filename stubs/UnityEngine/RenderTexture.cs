// Stand-in for Unity's RenderTexture and Graphics.Blit: a texture that cameras render into. Nothing
// is rendered: a render texture only knows whether it holds a picture (a blit into it gives it
// one, discarding its contents drops it); a blit to the screen is kept in Engine.ScreenBlits.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        internal int m_depth;
        internal RenderTextureFormat m_format;
        internal bool m_hasContents;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_width = width;
            m_height = height;
            m_depth = depth;
            m_format = format;
        }

        public void DiscardContents() { m_hasContents = false; }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

    public static class Graphics
    {
        // Copies source into dest (null dest: the screen).
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest != null)
                dest.m_hasContents = source != null;
            else
                Engine.s_screenBlits.Add(new System.Collections.Generic.KeyValuePair<Texture, Material>(source, null));
        }
        // Copies source to the screen through the material.
        public static void Blit(Texture source, Material mat)
        {
            Engine.s_screenBlits.Add(new System.Collections.Generic.KeyValuePair<Texture, Material>(source, mat));
        }
    }
}
