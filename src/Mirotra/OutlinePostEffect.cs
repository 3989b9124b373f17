/*
 * Draws outlines as a camera post effect. Each frame, OnRenderImage has a hidden second camera
 * copy the main camera and render only the outline layer with a replacement shader into a cleared
 * temporary mask texture, and the outline material then blends that mask back onto the source
 * before it is copied to the destination. Start creates the hidden camera and both materials, so
 * rendering depends on Start having run, and OnDestroy releases them. A static accessor finds the
 * first instance in the scene. AddOutline and RemoveOutline keep a list of outline behaviours,
 * optionally limited to one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mirotra
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class OutlinePostEffect : MonoBehaviour
    {
        [Header("Configuration")]
        public Shader clearShader;
        public Shader whiteShader;
        public Shader outlineShader;
        /// <summary>
        /// Its Mask becomes the hidden camera's culling mask, so only objects on this layer reach
        /// the outline texture.
        /// </summary>
        public Shell.SingleUnityLayer outlineLayer = new Shell.SingleUnityLayer(0);
        
        [Header("Attributes")]
        [SerializeField] private bool m_SingleOutline;
        [SerializeField][ColorUsage(true,true)] private Color m_OutlineColor;
        
        [Header("Misc")]
        [SerializeField] private List<RuntimePlatform> m_DisableIn = new List<RuntimePlatform>()
        {
            RuntimePlatform.Android,
            RuntimePlatform.IPhonePlayer
        };
        
        [Header("Debug")]
        [SerializeField] private bool m_DebugObjectIds;
        
        private static OutlinePostEffect _instance;

        /// <summary>
        /// Unity's null check makes a destroyed cached instance count as missing, so the scene is
        /// searched again; while no instance exists, every access searches and returns null.
        /// </summary>
        public static OutlinePostEffect Instance
        {
            get
            {
                if (!_instance)
                {
                   var outlines = FindObjectsOfType<OutlinePostEffect>();
                   if (outlines.Length > 0)
                   {
                       _instance = outlines[0];
                   }
                }

                return _instance;
            }
        }

        private Color outlineColor
        {
            get => m_OutlineColor;
            set => m_OutlineColor = value;
        }

        private Camera attachedCamera;
        private Camera tempCamera;
        private Material postMat;
        private Material clearMat;
        
        [HideInInspector]
        public List<OutlineBehaviour> Outlines = new List<OutlineBehaviour>();

        private void Start()
        {
            if (m_DisableIn.Contains(Application.platform))
            {
                // Returning here leaves the camera and materials null, which OnDestroy's checks
                // allow for.
                Destroy(this);
                return;
            }
            
            attachedCamera = GetComponent<Camera>();
            
            tempCamera = new GameObject("Outline Camera").AddComponent<Camera>();
            
            // Disabled so it never renders on its own, only through RenderWithShader in
            // OnRenderImage.
            tempCamera.enabled = false;
            
            // Both shaders must be assigned before Start, because these materials are built once
            // here.
            postMat = new Material(outlineShader);
            clearMat = new Material(clearShader);
        }
        
        private void Reset()
        {
            // NameToLayer gives -1 when the project has no layer named "Outline".
            clearShader = Shader.Find("Hidden/Clear");
            outlineLayer.Set(LayerMask.NameToLayer("Outline"));
        }

        private void OnDestroy()
        {
            // Destroy is not allowed outside play mode, so the editor destroys at once.
            System.Action<Object> destroy = Application.isPlaying ? Destroy : DestroyImmediate;
            if (tempCamera)
            {
                destroy(tempCamera.gameObject);
            }

            // The materials made in Start belong to this component.
            if (postMat)
                destroy(postMat);
            if (clearMat)
                destroy(clearMat);
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // Copying every frame makes the hidden camera follow the main camera's transform and
            // projection. The following overrides keep the cleared mask and the borrowed depth
            // intact, and write straight into the given buffers without HDR or MSAA.
            tempCamera.CopyFrom(attachedCamera);
            tempCamera.clearFlags = CameraClearFlags.Nothing;
            tempCamera.backgroundColor = Color.black;
            tempCamera.depthTextureMode = DepthTextureMode.None;
            tempCamera.renderingPath = RenderingPath.Forward;
            tempCamera.allowHDR = false;
            tempCamera.allowMSAA = false;
            tempCamera.cullingMask = outlineLayer.Mask;
            
            // WebGL gets the default format, while other platforms use a single-channel R8
            // texture, which is enough for a one-channel mask.
            var format = Application.platform == RuntimePlatform.WebGLPlayer
                ? RenderTextureFormat.Default
                : RenderTextureFormat.R8;
            
            // Same size as the source, with no depth buffer of its own, and released at the end of
            // this method.
            var outlineTexture = RenderTexture.GetTemporary(source.width, source.height, 0, format);
            
            // Pass 0 of the clear material fills the mask first, because the hidden camera clears
            // nothing.
            Graphics.Blit(null, outlineTexture, clearMat, 0);

            tempCamera.targetTexture = outlineTexture;

            // Color goes to the mask while depth comes from the source, so the outline objects are
            // drawn against the depth the main camera already wrote.
            tempCamera.SetTargetBuffers(outlineTexture.colorBuffer, source.depthBuffer);
            // An empty replacement tag draws every object in the culling mask with whiteShader.
            tempCamera.RenderWithShader(whiteShader, string.Empty);
            
            postMat.SetColor("_Tint", m_OutlineColor);
            
            // The mask is composited into source in place, and only then is source copied to the
            // destination.
            Graphics.Blit(outlineTexture, source, postMat);
            Graphics.Blit(source, destination);

            RenderTexture.ReleaseTemporary(outlineTexture);
        }

        public void AddOutline(OutlineBehaviour outline)
        {
            // With A registered in single mode, adding B disables B and leaves the list as [A],
            // while adding A again changes nothing. Outside single mode, only duplicates are
            // ignored.
            var registered = Outlines.Contains(outline);

            if (m_SingleOutline && Outlines.Count > 0 && !registered)
            {
                outline.enabled = false;
                return;
            }
            
            if (!registered)
            {
                Outlines.Add(outline);
            }
        }
        
        public void RemoveOutline(OutlineBehaviour outline)
        {
            // Removes the first match, and does nothing when the outline is absent.
            Outlines.Remove(outline);
        }
        
    }
}
