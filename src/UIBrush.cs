using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Clase para generar un efecto parecido a los raspaditos
/// Class to Generate an Effect like scratch
/// </summary>
[RequireComponent(typeof(Image))]
public class UIBrush : MonoBehaviour
{
    [SerializeField] private Texture2D m_texturePaint; //Textura de la imagen que se mostrara cuando se valla borrando la máscara de la imagen anterior
    [SerializeField] private Shader m_shaderBrush; //shader Usado para la creación de la máscara
    [SerializeField] [Tooltip("Textura el cual se va a pintar (donde se va a ocultar tiene que ser transparente y sin transparencia donde no se ocultara)")] 
    private Texture2D m_textureBrush; //Textura del pincel (donde se borrara tiene que ser transparente y sin transparencia donde se no se borrara)
    private Texture2D m_instanceBrush; //Clon de la textura del pincel
    [HideInInspector] private Color[] m_colorsBrushTexture; //arreglo de colores de la textura del pincel 
    private int m_brushHeight; //Altura de la textura del pincel
    private int m_brushWidth; //Ancho de la textura del pincel

    private Texture2D m_instanceMainTexture; //Clon de la textura que se creara como mascara
    [HideInInspector] private Color[] m_colorsTextureMain; //arreglo de colores de la textura que se usara como máscara
    private int m_mainHeight; //Altura de la textura de la mascara
    private int m_mainWidth; //Ancho de la textura de la mascara

    private RectTransform m_rectTransform; //RectTransform del Image donde se creara la máscara
    private int m_scrapingPixel; //Cantidad de pixeles borrados
    private int m_pixelNumber; //Cantidad de pixeles de la máscara
    private float m_lastTimePaint; //Tiempo en el que el jugador borro un pixel
    [SerializeField] private string m_nameCameraRender = "GUI Camera";//Nombre de la cámara principal del Canvas para hacer las convercisiones necesarias de coordenadas

    [SerializeField] [Range(0.3f, 3)] [Tooltip("Tamaño del pincel")]
    private float m_brushSize = 1; //Float que nos sirve para escalar la textura del pincel 

    private Camera m_camera; //Cámara principal de la escena en general
    private bool m_isPaint; //Booleano donde nos indica si el jugador ya no esta pintando la máscara

    public RectTransform rectTranformMask
    {
        get { return m_rectTransform; }
    }

    public Camera camera
    {
        get { return m_camera; }
    }

    public bool isPaint
    {
        get { return m_isPaint; }
    }

    /// <summary>
    /// Usado en inicialización y enlazamiento de variables necesarias
    /// Used in Initialization and Linking to necessary variables
    /// </summary>
    void Start()
    {     
        // The camera is found by name, so a camera object named m_nameCameraRender must exist when
        // Start runs.
        m_camera = GameObject.Find(m_nameCameraRender).GetComponent<Camera>();
        m_rectTransform = (RectTransform)transform;

        Image imageTarget = GetComponent<Image>();

        Material material = new Material(m_shaderBrush);
        // The mask is a copy so the source asset is not changed by scratching or resizing.
        m_instanceMainTexture = Instantiate(m_texturePaint);
        // The mask is resized to the rect in pixels, so local rect coordinates can index it one to
        // one.
        TextureScale.Bilinear(m_instanceMainTexture, (int)m_rectTransform.rect.width, (int)m_rectTransform.rect.height);
        material.SetTexture("_MainTex", m_texturePaint);
        material.SetTexture("_Mask", m_instanceMainTexture);
        // Cutoff 0.5 means mask alpha below that threshold shows as scratched.
        material.SetFloat("_Cutoff", 0.5f);
        imageTarget.material = material;

        m_colorsTextureMain = m_instanceMainTexture.GetPixels();
        m_mainWidth = m_instanceMainTexture.width;
        m_mainHeight = m_instanceMainTexture.height;
        m_pixelNumber = m_instanceMainTexture.width * m_instanceMainTexture.height;

        m_instanceBrush = Instantiate(m_textureBrush);
        // Brush scaling is skipped at size 1; the Range attribute keeps the size between 0.3 and
        // 3.
        if (m_brushSize != 1)
        {
            TextureScale.Bilinear(m_instanceBrush, (int)(m_instanceBrush.width * m_brushSize), (int)(m_instanceBrush.height * m_brushSize));
        }
        m_colorsBrushTexture = m_instanceBrush.GetPixels();
        m_brushWidth = m_instanceBrush.width;
        m_brushHeight = m_instanceBrush.height;
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    void Update()
    {
        CheckFinishedPaint();
    }

    /// <summary>
    /// Metodo para obtener el pixel exacto del evento del touch respecto a la textura
    /// Method to get the exact Pixel of the event of touch on the texture
    /// </summary>
    /// <param name="pointScreen">Point screen.</param>
    Vector2 GetImagePosition(Vector2 pointScreen)
    {
        // When the point is outside the rect, (-100, -100) is returned, which lies off the mask so
        // no pixel is changed.
        Vector2 localPostition = Vector2.one * -100;

        if (
            RectTransformUtility.RectangleContainsScreenPoint(m_rectTransform, pointScreen, m_camera) 
            && RectTransformUtility.ScreenPointToLocalPointInRectangle(m_rectTransform, pointScreen, m_camera, out localPostition))
        {
            return localPostition - m_rectTransform.rect.min;
        }


        return localPostition;
    }

    /// <summary>
    /// Metodo al cual se le pasan los datos del touch y se obtiene la posición de donde y se le llama al metodo TextureBrush para que pinte donde se oprimio la pantalla
    /// Methos where the touch data is used and where obtain the position and call the method TextureBrush to paint the pixels where is clicked the screen
    /// </summary>
    /// <param name="evenData">Even data.</param>
    public void OnDrag(BaseEventData evenData)
    {
        if (m_instanceBrush == null)
            return;
        PointerEventData pointerEventData = (PointerEventData)evenData;
        // The local rect position, measured from the bottom left corner of the rect, is used as
        // mask pixel coordinates, whatever the pivot.
        Vector2 position = GetImagePosition(pointerEventData.position);

        TextureBrush(position);
    }

    /// <summary>
    /// Methodo que se recibe la posición del pixel en el cual se detecto el toque del player y se borra o se trasparenta la máscara 
    ///Acepts the position of the pixel where the player touch and remove or set to alpha the pixel of the mask
    /// </summary>
    /// <param name="positionTouch">Position touch.</param>
    void TextureBrush(Vector2 positionTouch)
    {
        int scrapingPixeLaux = m_scrapingPixel;

        // Brush top left corner, chosen so that the brush is centred on the touch. A 64-pixel
        // brush at x = 10 starts at −22, so the loop starts at brush column 22.
        int brushX = (int)(positionTouch.x - m_brushWidth / 2); //Centrando La posición de la textura del pincel en el eje X
        int brushY = (int)(positionTouch.y - m_brushHeight / 2); //Centrando La posición de la textura del pincel en el eje Y

        int offsetX = 0; //Posición relativa del pincel en el eje X
        int offsetY = 0; //Posición relativa del pincel en el eje Y

        //Mathf.Abs() = trasnforma el número a positiva por si el número es negativo
        for (int imageBrushRelativeY = (brushY < 0) ? Mathf.Abs(brushY) : 0; imageBrushRelativeY < m_brushHeight; imageBrushRelativeY++)
        {
            int imageBrushRelativeX = (brushX < 0) ? Mathf.Abs(brushX) : 0;

            offsetY = imageBrushRelativeY + brushY;

            // Rows past the top of the mask end the loop by pushing the index to the brush height.
            if (offsetY < m_mainHeight)
            {
                for (; imageBrushRelativeX < m_brushWidth; imageBrushRelativeX++)
                {
                    offsetX = imageBrushRelativeX + brushX;
                    if (offsetX < m_mainWidth)
                    {
                        int positionImage = offsetY * m_mainWidth + offsetX;

                        int positionBrush = imageBrushRelativeY * m_brushWidth + imageBrushRelativeX;

                        // Only pixels that are still visible are touched, so each pixel counts as
                        // scratched at most once, which keeps GetScrapingPercentage at 1 or below.
                        if (m_colorsTextureMain[positionImage].a != 0)
                        {
                            float valueAlphaBrush = m_colorsBrushTexture[positionBrush].a;
                            // The mask alpha becomes the brush alpha, so partly transparent brush
                            // pixels also lower the alpha of opaque mask pixels.
                            m_colorsTextureMain[positionImage].a = valueAlphaBrush;
                            if (valueAlphaBrush == 0)
                            {
                                m_scrapingPixel += 1;
                            }

                        }

                    }
                    else
                    {
                        // Past the right edge, the rest of the row is skipped.
                        imageBrushRelativeX = m_brushWidth;
                    }
                }
            }
            else
            {
                imageBrushRelativeY = m_brushHeight;
            }
        }

        // The painting flag is only set when this drag scratched new pixels, so dragging over
        // cleared areas stops the particles.
        if (scrapingPixeLaux != m_scrapingPixel)
        {
            m_isPaint = true;
            m_lastTimePaint = Time.realtimeSinceStartup;
        }
        else
        {
            m_isPaint = false;
        }
            

        m_instanceMainTexture.SetPixels(m_colorsTextureMain);
        // The whole mask is uploaded on every drag event, whatever the size of the brush.
        m_instanceMainTexture.Apply();
    }

    /// <summary>
    /// Method to set the particles to stop when there is a delay
    /// </summary>
    void CheckFinishedPaint()
    {
        // Painting is reported as finished 0.4 seconds after the last pixel was scratched.
        if ((Time.realtimeSinceStartup - m_lastTimePaint) > 0.4)
        {
            m_isPaint = false;
        }
    }

    /// <summary>
    /// Metodo para saber cuantos pixeles se han dibujado o que tanto % se ha borrado
    /// Method to know what porcent os the image has been removed
    /// </summary>
    /// <returns>The scraping percentage.</returns>
    public float GetScrapingPercentage()
    {
        return (float)m_scrapingPixel / (float)m_pixelNumber;
    }

    /// <summary>
    /// Resets the scrath to initial state
    /// </summary>
    public void Reset()
    {
        // The mask is rebuilt from the source and the count is zeroed; the previous mask copy is
        // not destroyed here.
        m_scrapingPixel = 0;

        m_instanceMainTexture = Instantiate(m_texturePaint);
        TextureScale.Bilinear(m_instanceMainTexture, (int)m_rectTransform.rect.width, (int)m_rectTransform.rect.height);
        m_colorsTextureMain = m_instanceMainTexture.GetPixels();

        GetComponent<Image>().material.SetTexture("_Mask", m_instanceMainTexture);
    }




    /// <summary>
    /// Clase para escalar la textura de la máscara y el pincel 
    /// Class to Scale the Mask texture and Brush Texture
    /// </summary>
    public class TextureScale
    {
        static Color[] texColors;
        static Color[] newColors;
        static int w;
        static float ratioX;
        static float ratioY;
        static int w2;
        static int finishCount;
        static System.Threading.Mutex mutex;

        /// <summary>
        /// Texture2Ds the name of the point.
        /// </summary>
        /// <param name="tex">Tex.</param>
        /// <param name="newWidth">New width.</param>
        /// <param name="newHeight">New height.</param>
        public static void Point(Texture2D tex, int newWidth, int newHeight)
        {
            ThreadedScale(tex, newWidth, newHeight, false);
        }

        /// <summary>
        /// Texture2Ds the name of the bilinear.
        /// </summary>
        /// <param name="tex">Tex.</param>
        /// <param name="newWidth">New width.</param>
        /// <param name="newHeight">New height.</param>
        public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
        {
            ThreadedScale(tex, newWidth, newHeight, true);
        }

        /// <summary>
        /// Lines the name of the thread.
        /// </summary>
        /// <param name="tex">Tex.</param>
        /// <param name="newWidth">New width.</param>
        /// <param name="newHeight">New height.</param>
        /// <param name="useBilinear">If set to <c>true</c> use bilinear.</param>
        private static void ThreadedScale(Texture2D tex, int newWidth, int newHeight, bool useBilinear)
        {
            texColors = tex.GetPixels();
            newColors = new Color[newWidth * newHeight];
            if (useBilinear)
            {
                // Bilinear ratio maps the last new pixel onto the last source pixel. Scaling width
                // 100 to 200 gives 99/200 = 0.495 source pixels per new pixel.
                ratioX = 1.0f / ((float)newWidth / (tex.width - 1));
                ratioY = 1.0f / ((float)newHeight / (tex.height - 1));
            }
            else
            {
                ratioX = ((float)tex.width) / newWidth;
                ratioY = ((float)tex.height) / newHeight;
            }
            w = tex.width;
            w2 = newWidth;
            // At most one slice per row; the last slice, run on this thread, also takes the
            // leftover rows of newHeight / cores.
            var cores = Mathf.Min(SystemInfo.processorCount, newHeight);
            var slice = newHeight / cores;

            finishCount = 0;
            if (mutex == null)
            {
                mutex = new System.Threading.Mutex(false);
            }
            if (cores > 1)
            {
                int i = 0;
                ThreadData threadData;
                for (i = 0; i < cores - 1; i++)
                {
                    threadData = new ThreadData(slice * i, slice * (i + 1));
                    System.Threading.ParameterizedThreadStart ts = useBilinear ? new System.Threading.ParameterizedThreadStart(BilinearScale) : new System.Threading.ParameterizedThreadStart(PointScale);
                    System.Threading.Thread thread = new System.Threading.Thread(ts);
                    thread.Start(threadData);
                }
                threadData = new ThreadData(slice * i, newHeight);
                if (useBilinear)
                {
                    BilinearScale(threadData);
                }
                else
                {
                    PointScale(threadData);
                }
                // Busy wait until every slice, including this thread's, has counted itself done;
                // Texture2D calls below must stay on the main thread.
                while (finishCount < cores)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            else
            {
                ThreadData threadData = new ThreadData(0, newHeight);
                if (useBilinear)
                {
                    BilinearScale(threadData);
                }
                else
                {
                    PointScale(threadData);
                }
            }

            // Resize clears the pixels, so the new colours are set afterwards.
            tex.Resize(newWidth, newHeight);
            tex.SetPixels(newColors);
            tex.Apply();

            texColors = null;
            newColors = null;
        }

        /// <summary>
        /// Bilinears the scale.
        /// </summary>
        /// <param name="obj">Object.</param>
        public static void BilinearScale(System.Object obj)
        {
            ThreadData threadData = (ThreadData)obj;
            for (var y = threadData.start; y < threadData.end; y++)
            {
                int yFloor = (int)Mathf.Floor(y * ratioY);
                var y1 = yFloor * w;
                // Reads row yFloor + 1 and column xFloor + 1; the (size − 1) ratio keeps these
                // within the source for the sizes it gives.
                var y2 = (yFloor + 1) * w;
                var yw = y * w2;

                for (var x = 0; x < w2; x++)
                {
                    int xFloor = (int)Mathf.Floor(x * ratioX);
                    var xLerp = x * ratioX - xFloor;
                    newColors[yw + x] = ColorLerpUnclamped(ColorLerpUnclamped(texColors[y1 + xFloor], texColors[y1 + xFloor + 1], xLerp),
                                                           ColorLerpUnclamped(texColors[y2 + xFloor], texColors[y2 + xFloor + 1], xLerp),
                                                           y * ratioY - yFloor);
                }
            }

            // The counter increment is guarded because slices finish on different threads.
            mutex.WaitOne();
            finishCount++;
            mutex.ReleaseMutex();
        }

        /// <summary>
        /// Points the scale.
        /// </summary>
        /// <param name="obj">Object.</param>
        public static void PointScale(System.Object obj)
        {
            ThreadData threadData = (ThreadData)obj;
            for (var y = threadData.start; y < threadData.end; y++)
            {
                var thisY = (int)(ratioY * y) * w;
                var yw = y * w2;
                for (var x = 0; x < w2; x++)
                {
                    newColors[yw + x] = texColors[(int)(thisY + ratioX * x)];
                }
            }

            mutex.WaitOne();
            finishCount++;
            mutex.ReleaseMutex();
        }

        /// <summary>
        /// Colors the lerp unclamped.
        /// </summary>
        /// <returns>The lerp unclamped.</returns>
        /// <param name="c1">C1.</param>
        /// <param name="c2">C2.</param>
        /// <param name="value">Value.</param>
        private static Color ColorLerpUnclamped(Color c1, Color c2, float value)
        {
            return new Color(c1.r + (c2.r - c1.r) * value,
                              c1.g + (c2.g - c1.g) * value,
                              c1.b + (c2.b - c1.b) * value,
                              c1.a + (c2.a - c1.a) * value);
        }

        /// <summary>
        /// Range of rows handled by one scaling pass.
        /// </summary>
        public class ThreadData
        {
            public int start;
            public int end;

            public ThreadData(int s, int e)
            {
                start = s;
                end = e;
            }
        }
    }
}
