/*
 * Caches sprites by name for lookup and assigns them to UI images, sprite renderers and tk2d
 * sprites. Startup creates the caches, then loads four sheets from Resources. Other sprites and
 * tk2d collections are fetched by name from a numbered asset bundle through Managers.Assets. They
 * are cached so later requests are answered from the dictionaries. The LoadSpriteFromBundle
 * overloads set a placeholder or fallback, then swap in the real sprite inside the load callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager : GameManager
{
	/// <summary>
	/// Flat name-to-sprite cache filled by sheet loads and bundle loads. When two sources share a
	/// sprite name, the later load overwrites the entry.
	/// </summary>
	Dictionary<string, Sprite> spritesByName;
	/// <summary>
	/// Records which sheets are loaded and the sprites each one contributed, so unloading can find
	/// them by name.
	/// </summary>
	Dictionary<string, Sprite[]> spritesInSpritesheet;
	Dictionary<string, tk2dSpriteCollectionData> spriteCollectionsByName;

	public override void Startup()
	{
		// The dictionaries must exist before the LoadSpriteSheet calls below, because those calls
		// read and write them.
		spritesByName = new Dictionary<string, Sprite>();
		spritesInSpritesheet = new Dictionary<string, Sprite[]>();
		spriteCollectionsByName = new Dictionary<string, tk2dSpriteCollectionData>();

		Managers.Sprite.LoadSpriteSheet( "StarCards1" );
		Managers.Sprite.LoadSpriteSheet( "CardPieces1" );
		Managers.Sprite.LoadSpriteSheet( "CardFramePieces1" );
		Managers.Sprite.LoadSpriteSheet( "UI1" );

		_status = TManagerStatus.Started;
	}

	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}

	public void LoadSpriteSheet( string spritesheet )
	{
		// Loading a sheet that is already loaded returns without reloading or re-registering
		// anything.
		if ( spritesInSpritesheet.ContainsKey( spritesheet ) )
		{
			return;
		}

		// Loads from a Resources path built as "Sprites/" plus the sheet name, so "UI1" loads
		// "Sprites/UI1".
		Sprite[] images = Resources.LoadAll<Sprite>( "Sprites/" + spritesheet );
		spritesInSpritesheet[spritesheet] = images;
		for ( int i = 0; i < images.Length; i++ )
		{
			spritesByName[images[i].name] = images[i];
		}
	}

	public void UnloadSpriteSheet( string spritesheet )
	{
		if ( !spritesInSpritesheet.ContainsKey( spritesheet ) )
		{
			return;
		}

		Sprite[] images = spritesInSpritesheet[spritesheet];
		for ( int i = 0; i < images.Length; i++ )
		{
			// Entries are removed by sprite name, so an entry under that name from any other
			// source is removed too.
			spritesByName.Remove( images[i].name );
			Resources.UnloadAsset( images[i] );
		}
		spritesInSpritesheet.Remove( spritesheet );
	}

	public void UnloadAllSpriteSheets()
	{
		foreach ( string key in spritesByName.Keys )
		{
			Resources.UnloadAsset( spritesByName[key] );
		}
		spritesByName.Clear();
		spritesInSpritesheet.Clear();
	}

	public void LoadSprite( string spriteName, int bundleID, System.Action<Sprite> callback )
	{
		// On a cache hit the callback runs immediately, before this method returns.
		if ( spritesByName.ContainsKey( spriteName ) )
		{
			callback( spritesByName[spriteName] );
		}
		else
		{
			if ( !Managers.Assets.isBundleLoaded( bundleID ) )
			{
				Managers.Assets.loadBundle( bundleID );
			}

			// The result is cached under the name that loadAsset passes back, not under
			// spriteName.
			Managers.Assets.loadAsset<Sprite>( spriteName, bundleID, delegate( string name, Sprite asset )
			{
				spritesByName[name] = asset;
				callback( asset );
			}
			);
		}
	}

	public void LoadSpriteFromBundle( UnityEngine.UI.Image image, string spriteName, int bundleID, string placeholderName = null, System.Action<UnityEngine.UI.Image, bool> callback = null )
	{
		// The placeholder is shown first. With no placeholderName, getSpriteByName returns null,
		// which clears the image.
		image.sprite = getSpriteByName( placeholderName );

		LoadSprite( spriteName, bundleID, delegate( Sprite sprite )
		{
			// The image is checked again because it may have been destroyed before the load
			// finished. The callback's flag is true only if the swap happened.
			if ( sprite != null && image != null )
			{
				image.sprite = sprite;
			}

			if ( callback != null )
			{
				callback( image, ( sprite != null && image != null ) );
			}
		}
		);
	}

	public void LoadSpriteFromBundle( SpriteRenderer image, string spriteName, int bundleID, string placeholderName = null, System.Action<SpriteRenderer, bool> callback = null )
	{
		image.sprite = getSpriteByName( placeholderName );
		
		LoadSprite( spriteName, bundleID, delegate( Sprite sprite )
		{
			if ( sprite != null && image != null )
			{
				image.sprite = sprite;
			}
			
			if ( callback != null )
			{
				callback( image, ( sprite != null && image != null ) );
			}
		}
		);
	}
	
	public void LoadSpriteCollection( string collectionName, int bundleID, System.Action<tk2dSpriteCollectionData> callback )
	{
		if ( spriteCollectionsByName.ContainsKey( collectionName ) )
		{
			callback( spriteCollectionsByName[collectionName] );
		}
		else
		{
			if ( !Managers.Assets.isBundleLoaded( bundleID ) )
			{
				Managers.Assets.loadBundle( bundleID );
			}

			Managers.Assets.loadAsset<tk2dSpriteCollectionData>( collectionName, bundleID, delegate( string name, tk2dSpriteCollectionData asset )
			{
				spriteCollectionsByName[name] = asset;
				callback( asset );
			}
			);
		}
	}

	public void LoadSpriteFromBundle( tk2dSprite image, string collectionName, string spriteName, int bundleID, string placeholderName = null, System.Action<tk2dSprite, bool> callback = null )
	{
		// The whole collection is loaded or taken from the cache, and spriteName is looked up
		// inside it.
		LoadSpriteCollection( collectionName, bundleID, delegate( tk2dSpriteCollectionData collection )
		{
			bool spriteLoaded = false;
			if ( collection != null && image != null )
			{
				// GetSpriteIdByName is given -1 as the missing-id value, so -1 means the name is
				// not in the collection.
				spriteLoaded = ( collection.GetSpriteIdByName( spriteName, -1 ) != -1 );
				if ( spriteLoaded )
				{
					image.SetSprite( collection, spriteName );
				}
				else
				{
					// The fallback placeholder is looked up in the image's current collection, not
					// the newly loaded one. Finding it also reports success.
					spriteLoaded = ( image.Collection.GetSpriteIdByName( placeholderName, -1 ) != -1 );
					if ( spriteLoaded )
					{
						image.SetSprite( placeholderName );
					}
				}
			}
			
			if ( callback != null )
			{
				callback( image, spriteLoaded );
			}
		}
		);
	}

	public Sprite getSpriteByName( string imageName, string placeholderImageName = null )
	{
		// Null for both names returns null.
		if ( imageName == null && placeholderImageName == null )
		{
			return null;
		}

		// With no placeholder, a missing name yields null. With a placeholder, a missing name
		// falls back to the placeholder's entry.
		if ( placeholderImageName == string.Empty || placeholderImageName == null )
		{
			return ( spritesByName.ContainsKey( imageName ) ) ? spritesByName[imageName] : null;
		}

		return ( isValidImage( imageName ) ) ? spritesByName[imageName] : spritesByName[placeholderImageName];
	}
	
	public bool isValidImage( string imageName )
	{
		return spritesByName.ContainsKey( imageName );
	}
}
