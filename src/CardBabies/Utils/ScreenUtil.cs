using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Synodex;
using static Synodex.AssetBundleWrapper;
using UnityEngine;
using TMPro;

namespace CardBabies.Utils
{
    /// <summary>
    /// Extension helpers for screen-to-world mapping, layers and sorting, tk2d sprites from
    /// bundles, Spine playback and shader swaps.
    /// </summary>
    public static class ScreenUtil
    {
        public static Vector2 NATIVE_RESOLUTION = new Vector2(1024, 768);

        /// <summary>
        /// Per shader name, maps a source material to its copy using that shader; the copy is also
        /// stored under the source shader name, pointing back to the original.
        /// </summary>
        static Dictionary<string, Dictionary<Material, Material>> customMaterials = 
            new Dictionary<string, Dictionary<Material, Material> >();

        /// <summary>
        /// Converts touch coordinates and returns them in screen coordinates of the current resolution.
        /// </summary>
        /// <returns>Converted touch coordinates</returns>
        /// <param name="coords">x and y touch coordinates.</param>
        public static Vector2 ScaleCoords(this Vector2 coords)
        {
            // Treats coords as measured on a 1024x768 screen and maps them onto the current screen
            // size.
            return ScaleCoords(coords, NATIVE_RESOLUTION, new Vector2(Screen.width, Screen.height), false, false);
        }

        /// <summary>
        /// Converts coordinates by assuming the first size is the original resolution (coordinates are relative)
        /// and returns them in screen coordinates of the second resolution.
        /// </summary>
        /// <returns>Converted coordinates for the given coordinate system</returns>
        /// <param name="coords">Coordinates to be converted.</param>
        /// <param name="origSize">Orig size of the coordinate system.</param>
        /// <param name="scaledSize">Scaled size desired (a new size we want to use the coordinates in)</param>
        /// <param name="invertX">If set to <c>true</c> invert x.</param>
        /// <param name="invertY">If set to <c>true</c> invert y.</param>
        public static Vector2 ScaleCoords(this Vector2 coords, Vector2 origSize, Vector2 scaledSize, bool invertX, bool invertY)
        {
            Vector2 scaledCoords = coords;

            // Example: 1024x768 to 2048x1536 gives scale 2 on both axes, so (100, 50) becomes
            // (200, 100); a zero size in origSize divides by zero.
            float scaleX = scaledSize.x/origSize.x;
            float scaleY = scaledSize.y/origSize.y;

            scaledCoords.x = coords.x*scaleX;
            scaledCoords.y = coords.y*scaleY;

            if (invertX)
            {
                // Inversion is applied after scaling, so it mirrors within the new size.
                scaledCoords.x = scaledSize.x - scaledCoords.x;
            }

            if (invertY)
            {
                scaledCoords.y = scaledSize.y - scaledCoords.y;
            }

            return scaledCoords;
        }

        /// <summary>
        /// Returns a string formatted to a specified line width, splitting it by words.
        /// </summary>
        /// <returns>String formatted to a specified line width.</returns>
        /// <param name="source">String to format.</param>
        /// <param name="charWidth">Width in pixel of the characters.</param>
        /// <param name="lineWidth">Maximum pixel length of a single line.</param>
        public static string FormatToWidth(this string source, float charWidth, float lineWidth)
        {
            // quick error checks
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            // calculate max chars in a line
            int maxChars = Mathf.FloorToInt(lineWidth / charWidth);

            // split the string words
            string[] words = source.Split(" ".ToCharArray());

            string outString = string.Empty;
            int lineLength = 0;
            //loop and format based on line width
            for (int i = 0; i < words.Length; i++)
            {
                if (lineLength > 0 && lineLength + words[i].Trim().Length > maxChars)
                {
                    outString += "\n";
                    lineLength = 0;
                }

                // add word
                outString += words[i].Trim() + " ";

                // update current line length
                lineLength += words[i].Trim().Length + 1;
            }

            return outString;
        }

        /// <summary>
        /// Returns a Vector3 without the decimals
        /// </summary>
        /// <returns>The whole Vector.</returns>
        /// <param name="position">Position.</param>
        public static Vector3 ToWholeVector(this Vector3 position)
        {
            return new Vector3((float)Mathf.RoundToInt(position.x), (float)Mathf.RoundToInt(position.y), (float)Mathf.RoundToInt(position.z));
        }

        public static void ChangeLayerWithChildren(GameObject obj, int layer)
        {
            obj.layer = layer;
            foreach (Transform child in obj.transform)
            {
                ChangeLayerWithChildren(child.gameObject, layer);
            }
        }

        /// <summary>
        /// Picks a component from the list of components that a raycast hits at the closest axis point to the camera.
        /// </summary>
        /// <typeparam name="T">The generic type param.</typeparam>
        /// <param name="screenPos">Screen position to make the raycast from.</param>
        /// <param name="camera">Camera firing the raycast.</param>
        /// <param name="topHit">If set to <c>true</c>, will only raycast the top gameobject.</param>
        public static T PickComponent<T>(Vector2 screenPos, Camera camera = null, bool topHit = false)
            where T : MonoBehaviour
        {
            // With topHit only the nearest hit of RaycastAll is examined.
            if (camera == null)
            {
                camera = Camera.main;
            }

            Ray ray = camera.ScreenPointToRay(screenPos);
            RaycastHit[] hits = Physics.RaycastAll(ray);

            Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

            int i = 0;
            T hitComponent = null;
            T finalComponent = null;
            float lastDistance = -1;

            while (i < hits.Length)
            {
                RaycastHit hit = hits[i];

                hitComponent = hit.collider.GetComponent<T>();
                if (hitComponent != null)
                {
                    // The nearest hit carrying T wins; colliders without T are skipped and do not
                    // hide farther ones.
                    if (lastDistance < 0 || lastDistance > hit.distance)
                    {
                        finalComponent = hitComponent;
                        lastDistance = hit.distance;
                    }
                }

                if (topHit)
                {
                    break;
                }

                i++;
            }

            return finalComponent;
        }

        /// <summary>
        /// Check if the raycast hits the container when tapping the screen.
        /// </summary>
        /// <returns><c>true</c>, if over container was hit, <c>false</c> otherwise.</returns>
        /// <param name="container">Container.</param>
        /// <param name="screenPos">Screen position to make the raycast from.</param>
        /// <param name="topHit">If set to <c>true</c>, will only raycast the top gameobject.</param>
        /// <param name="camera">Camera firing the raycast.</param>
        public static bool IsOverContainer(this GameObject container, Vector2 screenPos, bool topHit = false, Camera camera = null)
        {
            if (camera == null)
            {
                camera = Camera.main;
            }

            Ray ray = camera.ScreenPointToRay(screenPos);
            RaycastHit[] hits = Physics.RaycastAll(ray);

            Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

            int i = 0;

            while (i < hits.Length)
            {
                // Same as PickComponent: topHit checks only the nearest hit of the sorted
                // RaycastAll result.
                if (topHit && i > 0)
                {
                    break;
                }

                RaycastHit hit = hits[i];

                if (hit.collider.gameObject == container)
                {
                    return true;
                }

                i++;
            }

            return false;
        }
        
        /// <summary>
        /// Gets the position of the screen on a world plane at z
        /// </summary>
        public static Vector3 ToWorldPos(this Vector2 screenPos, float z = 0)
        {
            Ray ray = Camera.main.ScreenPointToRay(screenPos);
            // Distance along the ray to the plane at depth z; a ray parallel to that plane gives a
            // zero divisor and a non-finite point.
            float dist = -(ray.origin.z - z) / ray.direction.z;
            Vector3 targetPoint = ray.GetPoint(dist);

            return targetPoint;
        }
        
        /// <summary>
        /// Transform a position from a camera to local from the transform perspective.
        /// </summary>
        /// <returns>The local position.</returns>
        /// <param name="obj">Object to take the transform as reference from.</param>
        /// <param name="screenPos">Screen position to transform from.</param>
        /// <param name="camera">Camera to use as reference.</param>
        public static Vector3 ScreenToLocalPos(this Transform obj, Vector2 screenPos, Camera camera = null)
        {
            if (camera == null)
            {
                // Prefers the tk2d UI camera that renders this object, then falls back to the main
                // camera.
                camera = tk2dUIManager.Instance.GetUICameraForControl(obj.gameObject);
            }
            if (camera == null)
            {
                camera = Camera.main;
            }
            
            // Samples the ray at the camera-to-object distance, so the point lies on a sphere
            // around the camera rather than the object's plane; off-centre points land closer to
            // the camera.
            float distance = Vector3.Distance(camera.transform.position, obj.position);
            
            Ray ray = camera.ScreenPointToRay(screenPos);
            Vector3 localHit = ray.GetPoint(distance);

            return obj.InverseTransformPoint(localHit);
        }

        /// <summary>
        /// Sets the game object layer.
        /// </summary>
        /// <param name="obj">Target object.</param>
        /// <param name="layerName">Layer name.</param>
        /// <param name="withChildren">If set to <c>true</c> with children.</param>
        public static void SetLayer(this GameObject obj, string layerName, bool withChildren = false)
        {
            // An unknown layer name gives -1, which is passed on unchanged.
            int layerID = LayerMask.NameToLayer(layerName);
            SetLayer(obj, layerID, withChildren);
        }

        /// <summary>
        /// Sets the game object layer.
        /// </summary>
        /// <param name="obj">Target object.</param>
        /// <param name="layerID">Layer ID.</param>
        /// <param name="withChildren">If set to <c>true</c> with children.</param>
        public static void SetLayer(this GameObject obj, int layerID, bool withChildren = false)
        {
            obj.layer = layerID;
            if (withChildren)
            {
                foreach(Transform child in obj.transform)
                {
                    SetLayer(child.gameObject, layerID, withChildren);
                }
            }
        }

        /// <summary>
        /// Sets the sorting layer for the object both in its renderer or text components.
        /// </summary>
        /// <param name="obj">Target object.</param>
        /// <param name="layerName">Layer name.</param>
        /// <param name="withChildren"><c>true</c> to assign the layer to all children objects,
        /// <c>false</c> otherwise.</param>
        public static void SetSortingLayer(this GameObject obj, string layerName, bool withChildren = false)
        {
            // A Renderer takes priority; the TextMeshPro branch runs only on objects without one.
            if (obj.GetComponent<Renderer>() != null)
            {
                obj.GetComponent<Renderer>().sortingLayerName = layerName;
            }
            else if (obj.GetComponent<TextMeshPro>() != null)
            {
                obj.GetComponent<TextMeshPro>().sortingLayerName = layerName;
            }

            if (withChildren)
            {
                foreach (Transform child in obj.transform)
                {
                    SetSortingLayer(child.gameObject, layerName, withChildren);
                }
            }
        }

        /// <summary>
        /// Gets the sorting layer of the object by searching within its renderer or text component.
        /// </summary>
        /// <returns>The sorting layer of the object.</returns>
        /// <param name="obj">Target object.</param>
        public static string GetSortingLayer(this GameObject obj, string def = "Default")
        {
            if (obj.GetComponent<Renderer>() != null)
            {
                return obj.GetComponent<Renderer>().sortingLayerName;
            }
            else if (obj.GetComponent<TextMeshPro>() != null)
            {
                return obj.GetComponent<TextMeshPro>().sortingLayerName;
            }

            foreach (Transform child in obj.transform)
            {
                string layerName = GetSortingLayer(child.gameObject, null);
                
                if (layerName != null)
                {
                    return layerName;
                }
            }

            return def;
        }

        /// <summary>
        /// Sets the sorting order for the object both in its renderer or text components.
        /// </summary>
        /// <returns>The next available sorting order.</returns>
        /// <param name="obj">Target object.</param>
        /// <param name="order">Sorting order number.</param>
        /// <param name="withChildren"><c>true</c> to assign the order to all children objects,
        /// <c>false</c> otherwise.</param>
        /// <param name="incrementChildren">if set to <c>true</c> increment children sorting order by 1.</param>
        public static int SetSortingOrder(this GameObject obj, int order, bool withChildren = false, bool incrementChildren = false)
        {
            if (obj.GetComponent<Renderer>() != null)
            {
                obj.GetComponent<Renderer>().sortingOrder = order;
            }
            else if (obj.GetComponent<TextMeshPro>() != null)
            {
                obj.GetComponent<TextMeshPro>().sortingOrder = order;
            }

            // The returned value is the last order used, not the next free one; callers add one
            // themselves if they need a fresh order.
            int retOrder = order;

            if (withChildren)
            {
                foreach (Transform child in obj.transform)
                {
                    if (incrementChildren)
                    {
                        // With incrementChildren each child in depth-first order gets one more
                        // than the previous, e.g. order 5 with two leaf children gives 6 and 7 and
                        // returns 7.
                        retOrder++;
                    }
                    
                    retOrder = SetSortingOrder(child.gameObject, retOrder, withChildren, incrementChildren);
                }
            }

            return retOrder;
        }

        /// <summary>
        /// Sets the sprite only if the sprite is present in the current collection.
        /// </summary>
        /// <param name="obj">Target object.</param>
        /// <param name="spriteName">Sprite name.</param>
        /// <param name="defaultSpriteName">Default sprite name (in case the sprite name requested is missing).</param>
        public static void SetSprite(this tk2dBaseSprite obj, string spriteName, string defaultSpriteName)
        {
            // Falls back to the default name without checking it exists in the collection.
            bool hasSprite = !(obj.Collection.GetSpriteIdByName(spriteName, -1) == -1);
            obj.SetSprite((hasSprite) ? spriteName : defaultSpriteName);
        }

        /// <summary>
        /// Sets the sprite only if its name is within the list, otherwise it is skipped.
        /// </summary>
        /// <param name="obj">Target object.</param>
        /// <param name="spriteNames">List of sprite names.</param>
        public static void SetSprite(this tk2dBaseSprite obj, List<string> spriteNames)
        {
            // Picks the first name the current collection has; if none is there, the sprite is
            // left unchanged.
            for (int i = 0; i < spriteNames.Count; i++ )
            {
                bool hasSprite = !(obj.Collection.GetSpriteIdByName(spriteNames[i], -1) == -1);
                if (hasSprite)
                {
                    obj.SetSprite(spriteNames[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the sprite by grabbing it from the sprite collection in its respective bundle (downloads it if not present).
        /// </summary>
        /// <param name="obj">Target object.</param>
        /// <param name="spriteName">Sprite name.</param>
        /// <param name="bundleID">Bundle ID of the asset bundle.</param>
        /// <param name="spriteCollection">Asset name of the sprite collection.</param>
        /// <param name="callback">Callback on finish.</param>
        public static void SetSprite(this tk2dBaseSprite obj, string spriteName, int bundleID, 
            string spriteCollection, Action<tk2dBaseSprite> callback = null)
        {
            // Bundle ID zero means the sprite is in the collection already assigned; the callback
            // runs whether or not the sprite was found.
            if (bundleID == 0)
            {
                if (obj.Collection.GetSpriteIdByName(spriteName, -1) != -1)
                {
                    obj.SetSprite(spriteName);
                }
                
                if (callback != null)
                {
                    callback(obj);
                }
            }
            else
            {
                if (!Managers.Assets.isBundleLoaded(bundleID))
                {
                    Managers.Assets.loadBundle(bundleID);
                }
                
                // Stores the request on the sprite so the async callback can tell whether a newer
                // request has replaced it.
                obj.bundleID = bundleID;
                obj.spriteName = spriteName;

                Managers.Assets.loadAsset<tk2dSpriteCollectionData>(spriteCollection, bundleID,
                    delegate(string name, tk2dSpriteCollectionData collection)
                    {
                        // Drops results for a sprite destroyed in the meantime or given a
                        // different bundle or name since; the callback is then not called.
                        if (obj == null || obj.bundleID != bundleID || obj.spriteName != spriteName)
                        {
                            return;
                        }

                        if (collection != null && (collection.GetSpriteIdByName(spriteName, -1) != -1))
                        {
                            obj.SetSprite(collection, spriteName);
                        }
                        
                        if (callback != null)
                        {
                            callback(obj);
                        }

                        return;
                    });
            }
        }

        /// <summary>
        /// Sets the sprite by grabbing it from a list of options from the sprite collection 
        /// in its respective bundle (downloads it if not present).
        /// </summary>
        /// <param name="obj">Target object.</param>
        /// <param name="spriteNames">List of sprite names.</param>
        /// <param name="bundleID">Bundle ID of the asset bundle.</param>
        /// <param name="spriteCollection">Asset name of the sprite collection.</param>
        /// <param name="callback">Callback on finish.</param>
        public static void SetSprite(this tk2dBaseSprite obj, List<string> spriteNames, int bundleID,
            string spriteCollection, Action<tk2dBaseSprite> callback = null)
        {
            if (bundleID == 0)
            {
                foreach (string name in spriteNames)
                {
                    if (obj.Collection.GetSpriteIdByName(name, -1) != -1)
                    {
                        obj.SetSprite(name);
                        break;
                    }
                }

                if (callback != null)
                {
                    callback(obj);
                }
            }
            else
            {
                if (!Managers.Assets.isBundleLoaded(bundleID))
                {
                    Managers.Assets.loadBundle(bundleID);
                }

                obj.bundleID = bundleID;
                // Only the first name is stored as the request key, so two requests whose lists
                // begin with the same name are treated as the same; spriteNames must not be empty.
                obj.spriteName = spriteNames[0];

                Managers.Assets.loadAsset<tk2dSpriteCollectionData>(spriteCollection, bundleID,
                    delegate(string name, tk2dSpriteCollectionData collection)
                    {
                        if (obj == null || obj.bundleID != bundleID || obj.spriteName != spriteNames[0])
                        {
                            return;
                        }

                        foreach (string sprName in spriteNames)
                        {
                            if (collection != null && (collection.GetSpriteIdByName(sprName, -1) != -1))
                            {
                                obj.SetSprite(collection, sprName);
                                break;
                            }
                        }

                        if (callback != null)
                        {
                            callback(obj);
                        }

                        return;
                    });
            }
        }

        /// <summary>
        /// Plays an animation on a Spine game object, and waits until completed before yielding next operation.
        /// </summary>
        /// <returns>The coroutine to be executed.</returns>
        /// <param name="obj">Target object.</param>
        /// <param name="animName">Animation name.</param>
        /// <param name="trackIndex">Animation track index.</param>
        public static IEnumerator Play(this SkeletonAnimation obj, string animName = null, int trackIndex = 0)
        {
            if (animName == null)
            {
                // With no name given, replays the animation already set on the component.
                animName = obj.AnimationName;
            }

            // Played without looping, otherwise the completion wait below never ends.
            Spine.TrackEntry animTracker = obj.state.SetAnimation(trackIndex, animName, false);

            yield return new Spine.WaitForSpineAnimationComplete(animTracker);
        }

        /// <summary>
        /// Clears the custom material list.
        /// </summary>
        public static void ClearCustomMaterials()
        {
            // Only drops the lookup; the material copies already made are not destroyed and stay
            // on their renderers.
            customMaterials.Clear();
        }

        /// <summary>
        /// Sets the shader to greyscale applied to the renderer.
        /// </summary>
        /// <param name="renderer">Renderer.</param>
        public static void SetGreyShader(this Renderer renderer)
        {
            SetShader(renderer, "tk2d/BlendVertexColor_greyscale");
        }

        /// <summary>
        /// Sets the shader to addivitve color applied to the renderer.
        /// </summary>
        /// <param name="renderer">Renderer.</param>
        public static void SetAdditiveShader(this Renderer renderer)
        {
            SetShader(renderer, "tk2d/AdditiveVertexColor2");
        }

        /// <summary>
        /// Sets the shader to blend applied renderer.
        /// </summary>
        /// <param name="renderer">Renderer.</param>
        public static void SetBlendShader(this Renderer renderer)
        {
            SetShader(renderer, "tk2d/BlendVertexColor");
        }

        /// <summary>
        /// Sets the shader by a specific name to the renderer .
        /// </summary>
        /// <param name="renderer">Renderer.</param>
        /// <param name="shaderName">Shader name.</param>
        public static void SetShader(this Renderer renderer, string shaderName)
        {
            if (renderer.sharedMaterial == null)
            {
                Debug.LogWarning("Can't set shader: missing material in " + renderer.gameObject.name);
                return;
            }

            // Skips the swap when the shader already matches, so no extra copy is made.
            if (renderer.sharedMaterial.shader.name == shaderName)
            {
                return;
            }

            string currentShaderName = renderer.sharedMaterial.shader.name;

            // initialize our custom material lookup
            if(!customMaterials.ContainsKey(currentShaderName))
            {
                customMaterials.Add(currentShaderName, new Dictionary<Material, Material>());
            }
            if(!customMaterials.ContainsKey(shaderName))
            {
                customMaterials.Add(shaderName, new Dictionary<Material, Material>());
            }

            Material material;

            // A copy made earlier for this material and shader is reused instead of making
            // another.
            if (customMaterials[shaderName].ContainsKey(renderer.sharedMaterial))
            {
                material = customMaterials[shaderName][renderer.sharedMaterial];
            }
            else
            {
                material = GameObject.Instantiate(renderer.sharedMaterial);
                material.shader = Shader.Find(shaderName);

                // add the material
                customMaterials[shaderName][renderer.sharedMaterial] = material;
            }

            // make sure the reverse link is there so if this material is ever taken out of it
            // we know which one the original was
            if(!customMaterials[currentShaderName].ContainsKey(material))
            {
                // The reverse link lets a later switch back to the old shader find the original
                // material under that shader name instead of copying again.
                customMaterials[currentShaderName][material] = renderer.sharedMaterial;
            }                        

            // Assigning renderer.material can itself create an instance, so the renderer may end
            // up with a copy of the cached material rather than the cached one.
            renderer.material = material;
        }
    }

}
