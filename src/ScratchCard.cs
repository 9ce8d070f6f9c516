/*
 * Paints a screen-sized texture used as the material's _ScratchTex. It starts all white. While the
 * left mouse button is held, a ray from the main camera that hits a collider stamps a black circle
 * of radius 25 at the hit's screen position, and the texture is then set on the material again.
 */
using UnityEngine;

public class ScratchCard : MonoBehaviour
{
    [SerializeField] private Texture2D canvas;
    private Color canvasColor;
    private Color paintColor;

    private SpriteRenderer spriteRenderer;

    void Start()
    {
        // The texture matches the screen size, so screen points map directly to canvas
        // pixels.
        canvas = new Texture2D(Screen.width, Screen.height);
        paintColor = Color.black;
        canvasColor = Color.white;
        PaintIt(canvas, canvasColor);
        GetComponent<Renderer>().material.SetTexture("_ScratchTex", canvas);

        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Mouse0))
        {
            Vector3 mousePosition = Input.mousePosition;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                // Projecting the hit point back to screen space gives canvas pixel coordinates;
                // when the ray hits no collider, nothing is painted.
                Vector3 worldPoint = Camera.main.WorldToScreenPoint(hit.point);
                CircleBrush(canvas, (int)worldPoint.x, (int)worldPoint.y, 25, paintColor);
                GetComponent<Renderer>().material.SetTexture("_ScratchTex", canvas);
            }
        }
    }

    void PaintIt(Texture2D canvas, Color color)
    {
        // The array is read only for its size; every entry is replaced before SetPixels and Apply
        // upload it.
        Color[] fillColors = canvas.GetPixels();

        for (int i = 0; i < fillColors.Length; i++)
        {
            fillColors[i] = color;
        }

        canvas.SetPixels(fillColors);
        canvas.Apply();
    }

    void SquareBrush(Texture2D canvas, Vector3 position, Color color)
    {
        int posX = (int)position.x;
        int posY = (int)position.y;

        // Both loops include 50, so the square covers 51 by 51 pixels with position as its
        // lower-left corner.
        for (int x = 0; x <= 50; x++)
        {
            for (int y = 0; y <= 50; y++)
            {
                canvas.SetPixel(posX + x, posY + y, color);
            }
        }
        canvas.Apply(false);
    }

    /// <summary>
    /// Fills a circle of radius r by mirroring each quarter column into the four quadrants; d =
    /// ceil(sqrt(r² − x²)), so with r = 25 and x = 7, d = 24. Pixels that fall outside the
    /// texture are skipped.
    /// </summary>
    public void CircleBrush(Texture2D tex, int cx, int cy, int r, Color col)
    {
        int x, y, px, nx, py, ny, d;
        // Works on one Color32 copy and writes it back once, so each stroke costs a single
        // SetPixels32 and upload; Apply(false) leaves mipmaps untouched.
        var pixels = tex.GetPixels32();
        int w = tex.width, h = tex.height;
        for (x = 0; x <= r; x++)
        {
            d = (int)Mathf.Ceil(Mathf.Sqrt(r * r - x * x));
            for (y = 0; y <= d; y++)
            {
                px = cx + x;
                nx = cx - x;
                py = cy + y;
                ny = cy - y;

                SetIfInside(pixels, w, h, px, py, col);
                SetIfInside(pixels, w, h, nx, py, col);
                SetIfInside(pixels, w, h, px, ny, col);
                SetIfInside(pixels, w, h, nx, ny, col);
            }
        }

        tex.SetPixels32(pixels);
        tex.Apply(false);
    }

    private static void SetIfInside(Color32[] pixels, int w, int h, int x, int y, Color col)
    {
        // Pixels are stored row by row starting at the bottom row, so (x, y) is index y * w + x.
        if (x >= 0 && x < w && y >= 0 && y < h)
            pixels[y * w + x] = col;
    }
}
