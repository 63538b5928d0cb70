using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using static DorvaDex.AbstractManagers;
using DorvaDex.Data;

namespace Synodex
{
    [AddComponentMenu( "Synodex/Managers/Asset Bundle Manager" )]
    public class AssetBundleManager : AbstractManager
    {
        /// <summary>
        /// Keyed by bundle id; one wrapper per id, created once and reused across API responses.
        /// </summary>
        private Dictionary<int, AssetBundleWrapper> bundleMap = new Dictionary<int, AssetBundleWrapper>();

        private List<ServiceAssetBundleData> _assetBundles;
        public TMPro.TextMeshPro LoadingText;
        public int[] keepBundleIDs { get; set; }

        public bool isLoadingInProgress
        {
            get
            {
                // Precaching bundles don't count, so waiting on this doesn't block on background
                // downloads.
                return bundleMap.Any( x => ( x.Value.isLoading() && !x.Value.isPrecaching() ) );
            }
        }

        /// <summary>
        /// The total number of bundles that the player should download. This is a measure of the progress of
        /// bundle caching AND bundle loading. Note that this count is also used to determine whether or not
        /// to hide/show the progress bar.
        /// </summary>
        public int totalBundlesCount
        {
            get
            {
                // Because minLevel is the only factor that determines whether or not the user should download it,
                // use minLevel to calculate.
                return _assetBundles == null ? 0 : _assetBundles.Count( x => ( x.minLevel <= Managers.Player.Level ) );
            }
        }

        /// <summary>
        /// The number of bundles that are cached.
        /// </summary>
        public int cachedBundlesCount
        {
            get
            {
                return bundleMap.Count( x => x.Value.isCached() );
            }
        }

        /// <summary>
        /// The number of bundles that are loaded.
        /// </summary>
        public int loadedBundlesCount
        {
            get
            {
                return bundleMap.Count( x => x.Value.isLoaded() );
            }
        }

        // Pre-initial startup
        public override void PreInit()
        {
        }

        // Final startup
        public override void Startup()
        {
            _status = TManagerStatus.Started;
        }

        // Listen for events
        private void OnEnable()
        {
            // The parameterless SCREEN_LOADED and the int BUNDLE_LOADED both route to the same
            // progress refresh.
            Messenger.AddListener( "PLAYER_DATA_UPDATED", OnPlayerDataUpdated );
            Messenger.AddListener( "SCREEN_NAVIGATING_AWAY", OnScreenNavigatingAway );
            Messenger.AddListener( "SCREEN_LOADED", OnLoadingProgress );
            Messenger<int>.AddListener( "BUNDLE_LOADED", OnLoadingProgress );
        }

        // Stop listening for events
        private void OnDisable()
        {
            Messenger.RemoveListener( "PLAYER_DATA_UPDATED", OnPlayerDataUpdated );
            Messenger.RemoveListener( "SCREEN_NAVIGATING_AWAY", OnScreenNavigatingAway );
            Messenger.RemoveListener( "SCREEN_LOADED", OnLoadingProgress );
            Messenger<int>.RemoveListener( "BUNDLE_LOADED", OnLoadingProgress );
        }

        // Called when app closes to shut down this manager
        public override void Shutdown()
        {
            FlushMemory();

            // Unregister all the bundles
            bundleMap = new Dictionary<int, AssetBundleWrapper>();

            _status = TManagerStatus.Shutdown;
        }

        public override void OnAPIResponse( JSONObject json )
        {
            JSONObject assetBundleField;
            if( json.TryGetField( "asset_bundles", out assetBundleField ) )
            {
                _assetBundles = assetBundleField.ToJSONList<ServiceAssetBundleData>();
                LoadBundles( _assetBundles );
            }
        }

        protected void OnPlayerDataUpdated()
        {
            // New bundles are considered only on a level-up, since minLevel is what gates them.
            if( Managers.Player.GainedLevel && _assetBundles != null )
            {
                LoadBundles( _assetBundles );
            }
        }

        private void OnScreenNavigatingAway()
        {
            // The keep list applies to one navigation only, then it is cleared.
            UnloadBundles( true, keepBundleIDs );
            keepBundleIDs = null;
        }

        // Used for debug purposes only.
        public int usedTextureMemory()
        {
            Texture2D[] allTextures = Resources.FindObjectsOfTypeAll<Texture2D>();
            int memory = 0;
            int allusedMemory = 0;
            int ALLCounter = 0;

            HideFlags hideFlags1 = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
            HideFlags hideFlags2 = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable | HideFlags.DontUnloadUnusedAsset;

            foreach( Texture2D tex in allTextures )
            {
                // Skips editor and internal textures by their exact hide-flag combinations.
                if( tex.hideFlags == ( HideFlags.HideAndDontSave ) || tex.hideFlags == hideFlags1 || tex.hideFlags == hideFlags2 )
                {
                    continue;
                }

                if( tex.width < 128 || tex.height < 128 )
                {
                    continue; // ignore tiny textures
                }

                ALLCounter++;
                TextureFormat tf = tex.format;
                float bpp = 0;
                switch( tf )
                {
                    case TextureFormat.Alpha8:
                        bpp = 1f;
                        break;
                    case TextureFormat.ETC2_RGBA8:
                        bpp = 2.5f;
                        break;
                    case TextureFormat.PVRTC_RGBA4:
                        bpp = 2.5f;
                        break;
                    default:
                        bpp = 4f;
                        break;
                }

                // Estimate only: width times height times a per-format bytes-per-pixel guess, with
                // 4 used for unlisted formats.
                int tMem = Mathf.RoundToInt( tex.height * tex.width * bpp );
                memory += tMem;
            }

            allusedMemory += memory;

            // Integer division truncates, so anything under 1 MB reports 0.
            return allusedMemory / 1024 / 1024; // MB
        }

        public IEnumerator WaitForLoading( bool cachedOnly = false )
        {
            if( cachedOnly )
            {
                // Waits only on bundles that are both cached and still loading.
                while( bundleMap.Any( x => ( x.Value.isLoading() && x.Value.isCached() ) ) )
                {
                    yield return null;
                }
            }
            else
            {
                while( isLoadingInProgress )
                {
                    yield return null;
                }
            }
        }

        // ----------------- Internal Functions and Routines -----------------
        // load all files
        private void LoadBundles( List<ServiceAssetBundleData> assetBundles )
        {
            _assetBundles = assetBundles;

            foreach ( var bundle in _assetBundles )
            {
                setupBundle( bundle );
            }

            StartCoroutine( PrecacheBundles() );
        }

        private void setupBundle(ServiceAssetBundleData data )
        {
            // Existing ids keep their wrapper and state; changed data for the same id is ignored.
            if( !bundleMap.ContainsKey( data.id ) )
            {
                AssetBundleWrapper newBundle = new AssetBundleWrapper( data );
                bundleMap[ data.id ] = newBundle;
            }
        }

        private void OnLoadingProgress()
        { OnLoadingProgress( 0 ); }


        private void OnLoadingProgress( int bundleID )
        {
            int total = totalBundlesCount;
            // With no eligible bundles the text shows 100% instead of dividing by zero; for
            // example, 3 of 4 cached gives 75%.
            LoadingText.text = "loading " + ( total > 0 ? 100*cachedBundlesCount/total : 100 ) + "%";
            // The progress bar stays hidden on the intro screens even while caching is incomplete.
            if( cachedBundlesCount < totalBundlesCount 
                && Managers.Screen.CurrentScreen != TScreen.Intro 
                && Managers.Screen.CurrentScreen != TScreen.LabsIntro)
            {
                LoadingText.transform.parent.gameObject.SetActive( true );
            }else{
                LoadingText.transform.parent.gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Runs one bundle at a time, since each download is awaited before the next.
        /// </summary>
        private IEnumerator PrecacheBundles()
        {
            OnLoadingProgress();
            foreach ( var data in _assetBundles )
            {
                // don't preload bundles that require higher level than we're at and that we're already loading (or caching)
                if ( data.preload &&
                     data.minLevel <= Managers.Player.Level &&
                     !bundleMap[ data.id ].isLoaded() &&
                     !bundleMap[ data.id ].isLoading() &&
                     !bundleMap[ data.id ].isCached() )
                {
                    // if this is not default/intro bundle we set it's bundle to non-required which causes it to cache
                    // but not to load bundle resources into memory. Precaching is meant to increase perceived performance.
                    yield return StartCoroutine( bundleMap[ data.id ].Coroutine_LoadBundle( data.id != 1 && !data.required ) );
                }
            }
        }

        private AssetBundleWrapper getBundle( int bundleID )
        {
            // get bundle and check for errors
            if ( !bundleMap.ContainsKey( bundleID ) )
            {
                // Unknown ids are logged and callers get null or false, not an exception.
                SLog.Assets.Error( ErrorReporting.Code.ASSET_BUNDLE_ERROR, bundleID, ELogMessage.INVALID_BUNDLE_LOADED.ToString() );
                return null;
            }

            return bundleMap[ bundleID ];
        }

        // load bundle if not already loaded
        public void loadBundle( int bundleID )
        {
            AssetBundleWrapper thisBundle = getBundle( bundleID );
            if ( thisBundle == null ) return;

            if ( !thisBundle.isLoaded() )
            {
                StartCoroutine( thisBundle.Coroutine_LoadBundle() );
            }
        }

        // load single asset in a bundle
        public void loadAsset<T>( string name, int bundleID, AssetBundleWrapper.CallbackAsset<T> callback )
            where T : UnityEngine.Object
        {
            AssetBundleWrapper thisBundle = getBundle( bundleID );
            if ( thisBundle == null ) return;

            // load bundle if not yet loaded
            if ( !thisBundle.isLoaded() ) loadBundle( bundleID );

            // Starts right after the bundle load begins; the wrapper coroutine is expected to
            // handle a bundle that is still loading.
            StartCoroutine( thisBundle.Coroutine_LoadAsset<T>( name, callback ) );
        }

        // check if bundle is loaded
        public bool isBundleLoaded( int bundleID )
        {
            AssetBundleWrapper thisBundle = getBundle( bundleID );
            if ( thisBundle == null ) return false;

            return thisBundle.isLoaded();
        }

        public bool isBundleCached( int bundleID )
        {
            AssetBundleWrapper thisBundle = getBundle( bundleID );
            if ( thisBundle == null ) return false;

            return thisBundle.isCached();
        }

        public bool UnloadBundle( int bundle_id, bool unloadAssets )
        {
            if ( bundleMap.ContainsKey( bundle_id ) && bundleMap[ bundle_id ].isLoaded() )
            {
                AssetBundleWrapper thisBundle = bundleMap[ bundle_id ];
                thisBundle.unload( unloadAssets );
                return true;
            }
            return false;
        }

        // Unload bundles and free up memory
        public void FlushMemory()
        {
            UnloadBundles( true );
        }

        public void UnloadBundles( bool unloadAssets, int[] excludeIDs  = null )
        {
            // Unload any loaded bundles
            foreach ( var entry in bundleMap )
            {
                // should we exclude?
                if ( excludeIDs != null && excludeIDs.Contains( entry.Key ) )
                {
                    continue;
                }

                if ( entry.Value.isLoaded() )
                {
                    // UnloadBundle only touches the wrapper, not the dictionary, so iterating
                    // bundleMap stays valid.
                    UnloadBundle( entry.Key, unloadAssets );
                }
            }
        }
    }
}
