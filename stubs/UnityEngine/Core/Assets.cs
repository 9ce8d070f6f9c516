// Stand-in for UnityEngine.Texture, Texture2D, Sprite, AudioClip and Material (Unity engine): names and sizes only, so Resources can hand out placeholders. Partial: other stand-ins add members in their own files.
namespace UnityEngine
{
    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed partial class Sprite : Object { }

    public sealed partial class AudioClip : Object { }

    public partial class Material : Object { }
}
