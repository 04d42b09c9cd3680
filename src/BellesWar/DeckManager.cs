/*
 * Loads playing-card decks and serves their textures. DeckData is a Unity component holding one
 * deck's images. DeckManager reads the deck config and asks for each deck's bundle from cache or
 * CDN. Each loaded bundle becomes a Deck stored by name. If the default deck's download fails, the
 * default is loaded from local resources instead. Initialize must run first: it schedules
 * LoadDecks, which waits for every load, then restores the equipped deck from the profile. Until
 * then the lookups return a null default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Pelsatia;

namespace BellesWar
{
	// All the data necessary for one deck of playing cards.
public class DeckData :
		MonoBehaviour
	{
		/// <summary>
		/// The store image and icon are returned by GetAssets, but SetTextures does not put them in
		/// the card lookup.
		/// </summary>
		public Texture2D	m_storeImage;
		public Texture2D	m_deckIcon;

		/// <summary>
		/// SetTextures maps the face fields to values 0 to 12, with the ace at 0 and the king at
		/// 12, not to the number printed on the card.
		/// </summary>
		public Texture2D	m_cardClubs2;
		public Texture2D	m_cardClubs3;
		public Texture2D	m_cardClubs4;
		public Texture2D	m_cardClubs5;
		public Texture2D	m_cardClubs6;
		public Texture2D	m_cardClubs7;
		public Texture2D	m_cardClubs8;
		public Texture2D	m_cardClubs9;
		public Texture2D	m_cardClubs10;
		public Texture2D	m_cardClubsJack;
		public Texture2D	m_cardClubsQueen;
		public Texture2D	m_cardClubsKing;
		public Texture2D	m_cardClubsAce;

		public Texture2D	m_cardDiamonds2;
		public Texture2D	m_cardDiamonds3;
		public Texture2D	m_cardDiamonds4;
		public Texture2D	m_cardDiamonds5;
		public Texture2D	m_cardDiamonds6;
		public Texture2D	m_cardDiamonds7;
		public Texture2D	m_cardDiamonds8;
		public Texture2D	m_cardDiamonds9;
		public Texture2D	m_cardDiamonds10;
		public Texture2D	m_cardDiamondsJack;
		public Texture2D	m_cardDiamondsQueen;
		public Texture2D	m_cardDiamondsKing;
		public Texture2D	m_cardDiamondsAce;

		public Texture2D	m_cardHearts2;
		public Texture2D	m_cardHearts3;
		public Texture2D	m_cardHearts4;
		public Texture2D	m_cardHearts5;
		public Texture2D	m_cardHearts6;
		public Texture2D	m_cardHearts7;
		public Texture2D	m_cardHearts8;
		public Texture2D	m_cardHearts9;
		public Texture2D	m_cardHearts10;
		public Texture2D	m_cardHeartsJack;
		public Texture2D	m_cardHeartsQueen;
		public Texture2D	m_cardHeartsKing;
		public Texture2D	m_cardHeartsAce;

		public Texture2D	m_cardSpades2;
		public Texture2D	m_cardSpades3;
		public Texture2D	m_cardSpades4;
		public Texture2D	m_cardSpades5;
		public Texture2D	m_cardSpades6;
		public Texture2D	m_cardSpades7;
		public Texture2D	m_cardSpades8;
		public Texture2D	m_cardSpades9;
		public Texture2D	m_cardSpades10;
		public Texture2D	m_cardSpadesJack;
		public Texture2D	m_cardSpadesQueen;
		public Texture2D	m_cardSpadesKing;
		public Texture2D	m_cardSpadesAce;

		/// <summary>
		/// The jokers go into the lookup with value 0, which GetKey ignores for joker suits.
		/// </summary>
		public Texture2D	m_cardJokerLeft;
		public Texture2D	m_cardJokerRight;

        /// <summary>
        /// The card back is read directly by GetReverseTexture and is never placed in the texture
        /// dictionary.
        /// </summary>
        public Texture2D	m_cardReverseFace;

		/// <summary>
		/// Describes the deck as a PREFAB with no variant under the shared FEATURE. BundleInfo
		/// describes the same deck name as a BUNDLE with the TARGET_VERSION variant.
		/// </summary>
		public static AppAssetInfo AssetInfo( string deckName )
		{
			return new AppAssetInfo( DeckManager.FEATURE, deckName, AppManager.Format.PREFAB, AppManager.Variant.NONE );
		}

		/// <summary>
		/// Returns 57 entries: the store image, the icon, 52 faces, two jokers and the back. Any
		/// field left unassigned shows up in the list as a null entry.
		/// </summary>
		public List<Object> GetAssets()
		{
			return new List<Object>()
			{
				m_storeImage,
				m_deckIcon,
				m_cardClubs2,
				m_cardClubs3,
				m_cardClubs4,
				m_cardClubs5,
				m_cardClubs6,
				m_cardClubs7,
				m_cardClubs8,
				m_cardClubs9,
				m_cardClubs10,
				m_cardClubsJack,
				m_cardClubsQueen,
				m_cardClubsKing,
				m_cardClubsAce,
				m_cardDiamonds2,
				m_cardDiamonds3,
				m_cardDiamonds4,
				m_cardDiamonds5,
				m_cardDiamonds6,
				m_cardDiamonds7,
				m_cardDiamonds8,
				m_cardDiamonds9,
				m_cardDiamonds10,
				m_cardDiamondsJack,
				m_cardDiamondsQueen,
				m_cardDiamondsKing,
				m_cardDiamondsAce,
				m_cardHearts2,
				m_cardHearts3,
				m_cardHearts4,
				m_cardHearts5,
				m_cardHearts6,
				m_cardHearts7,
				m_cardHearts8,
				m_cardHearts9,
				m_cardHearts10,
				m_cardHeartsJack,
				m_cardHeartsQueen,
				m_cardHeartsKing,
				m_cardHeartsAce,
				m_cardSpades2,
				m_cardSpades3,
				m_cardSpades4,
				m_cardSpades5,
				m_cardSpades6,
				m_cardSpades7,
				m_cardSpades8,
				m_cardSpades9,
				m_cardSpades10,
				m_cardSpadesJack,
				m_cardSpadesQueen,
				m_cardSpadesKing,
				m_cardSpadesAce,
	            m_cardJokerLeft,
	            m_cardJokerRight,
				m_cardReverseFace
			};
		}
	}

	// Manages download, caching, and instantiation of decks.
public class DeckManager :
		AppManagerBase< DeckManager >
	{
	    /// <summary>
	    /// AssetInfo and BundleInfo both use this feature name, so deck assets and bundles are
	    /// grouped under it.
	    /// </summary>
	    public const string FEATURE = "Decks";

		// Info necessary to create an instance of a deck to play with.
	    public class Deck
	    {
			/// <summary>
			/// config and data are set only by the constructor, so a Deck keeps the same config and
			/// textures for its whole life.
			/// </summary>
			public DeckConfig.Deck	config	{ get; private set; }
			public DeckData			data	{ get; private set; }
			/// <summary>
			/// If config or its info is missing, this logs an error and returns DeckType.DEFAULT
			/// instead of throwing.
			/// </summary>
			public DeckType deckType { get
			{
				if( null == config || null == config.m_info )
				{
					Debug.LogError( "The deck config or its info is null." );
					return( DeckType.DEFAULT );
				}

				return( config.m_info.m_deckType );
			} }
			/// <summary>
			/// A missing config or info gives false here, so such a deck is never picked by
			/// RandomAiDeck.
			/// </summary>
			public bool canAiUse
			{
				get
				{
					if( null != config && null != config.m_info )
					{
						return( config.m_info.m_canAiUse ); ;
					}
					else
					{
						Debug.LogError( "The deck config or its info is null." );
						return( false );
					}
				}
			}
			/// <summary>
			/// Keys are the strings built by GetKey. The constructor fills the dictionary once, and
			/// GetTexture reads from it.
			/// </summary>
			private Dictionary< string, Texture2D >	m_textures = new Dictionary< string, Texture2D >();

			/// <summary>
			/// data must be assigned before SetTextures runs, because SetTextures reads it. With
			/// null data the dictionary stays empty, and every GetTexture call returns null.
			/// </summary>
			public Deck( DeckConfig.Deck config, DeckData data )
			{
				this.config = config;
				this.data = data;

				SetTextures();
			}

			/// <summary>
			/// Builds the same key that SetTextures used and returns null when the key is missing,
			/// instead of throwing. For example, SPADES with value 10 gives "Card_Spade_J", which
			/// maps to m_cardSpadesJack.
			/// </summary>
			public Texture2D GetTexture( Card.Suit cardSuit, int cardValue )
			{
				Texture2D texture = null;

				if( null != m_textures )
				{
					string key = GetKey( cardSuit, cardValue );

					if( m_textures.ContainsKey( key ) )
					{
						texture = m_textures[ key ];
					}
				}

				return texture;
			}

			/// <summary>
			/// Returns null when the deck has no data; the caller must handle that.
			/// </summary>
			public Texture2D GetReverseTexture()
			{
				Texture2D texture = null;

				if( null != data )
				{
					texture = data.m_cardReverseFace;
				}

				return texture;
			}

			// Initialize a dictionary with all the card faces for quick lookup.
			private void SetTextures()
			{
				// Dictionary.Add throws on a duplicate key. Clearing first lets a repeated call
				// rebuild the table without that exception.
				if( null != data && null != m_textures )
				{
					m_textures.Clear();

					// Value 0 is the ace here, matching GetValueString, where 0 becomes "A" and 1
					// becomes "2".
					m_textures.Add( GetKey( Card.Suit.SPADES, 0 ), data.m_cardSpadesAce );
					m_textures.Add( GetKey( Card.Suit.SPADES, 1 ), data.m_cardSpades2 );
					m_textures.Add( GetKey( Card.Suit.SPADES, 2 ), data.m_cardSpades3 );
					m_textures.Add( GetKey( Card.Suit.SPADES, 3 ), data.m_cardSpades4 );
					m_textures.Add( GetKey( Card.Suit.SPADES, 4 ), data.m_cardSpades5 );
					m_textures.Add( GetKey( Card.Suit.SPADES, 5 ), data.m_cardSpades6 );
					m_textures.Add( GetKey( Card.Suit.SPADES, 6 ), data.m_cardSpades7 );
					m_textures.Add( GetKey( Card.Suit.SPADES, 7 ), data.m_cardSpades8 );
					m_textures.Add( GetKey( Card.Suit.SPADES, 8 ), data.m_cardSpades9 );
					m_textures.Add( GetKey( Card.Suit.SPADES, 9 ), data.m_cardSpades10 );
					m_textures.Add( GetKey( Card.Suit.SPADES, 10 ), data.m_cardSpadesJack );
					m_textures.Add( GetKey( Card.Suit.SPADES, 11 ), data.m_cardSpadesQueen );
					m_textures.Add( GetKey( Card.Suit.SPADES, 12 ), data.m_cardSpadesKing );

					m_textures.Add( GetKey( Card.Suit.HEARTS, 0 ), data.m_cardHeartsAce );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 1 ), data.m_cardHearts2 );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 2 ), data.m_cardHearts3 );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 3 ), data.m_cardHearts4 );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 4 ), data.m_cardHearts5 );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 5 ), data.m_cardHearts6 );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 6 ), data.m_cardHearts7 );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 7 ), data.m_cardHearts8 );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 8 ), data.m_cardHearts9 );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 9 ), data.m_cardHearts10 );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 10 ), data.m_cardHeartsJack );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 11 ), data.m_cardHeartsQueen );
					m_textures.Add( GetKey( Card.Suit.HEARTS, 12 ), data.m_cardHeartsKing );

					m_textures.Add( GetKey( Card.Suit.CLUBS, 0 ), data.m_cardClubsAce );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 1 ), data.m_cardClubs2 );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 2 ), data.m_cardClubs3 );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 3 ), data.m_cardClubs4 );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 4 ), data.m_cardClubs5 );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 5 ), data.m_cardClubs6 );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 6 ), data.m_cardClubs7 );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 7 ), data.m_cardClubs8 );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 8 ), data.m_cardClubs9 );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 9 ), data.m_cardClubs10 );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 10 ), data.m_cardClubsJack );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 11 ), data.m_cardClubsQueen );
					m_textures.Add( GetKey( Card.Suit.CLUBS, 12 ), data.m_cardClubsKing );

					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 0 ), data.m_cardDiamondsAce );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 1 ), data.m_cardDiamonds2 );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 2 ), data.m_cardDiamonds3 );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 3 ), data.m_cardDiamonds4 );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 4 ), data.m_cardDiamonds5 );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 5 ), data.m_cardDiamonds6 );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 6 ), data.m_cardDiamonds7 );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 7 ), data.m_cardDiamonds8 );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 8 ), data.m_cardDiamonds9 );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 9 ), data.m_cardDiamonds10 );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 10 ), data.m_cardDiamondsJack );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 11 ), data.m_cardDiamondsQueen );
					m_textures.Add( GetKey( Card.Suit.DIAMONDS, 12 ), data.m_cardDiamondsKing );

					// Both joker keys have no value part, for example "Card_LeftJoker", so any
					// value passed to GetTexture for a joker finds the same texture.
					m_textures.Add( GetKey( Card.Suit.JOKER_LEFT, 0 ), data.m_cardJokerLeft );
					m_textures.Add( GetKey( Card.Suit.JOKER_RIGHT, 0 ), data.m_cardJokerRight );
				}
			}

			/// <summary>
			/// Builds "Card_&lt;suit&gt;_&lt;value&gt;", or "Card_&lt;suit&gt;" for jokers. For
			/// example, HEARTS with 0 gives "Card_Heart_A", and DIAMONDS with 4 gives
			/// "Card_Diamond_5".
			/// </summary>
			string GetKey( Card.Suit cardSuit, int cardValue )
			{
				string key = "Card_";

				key += GetSuitString( cardSuit );

				if( Card.Suit.JOKER_LEFT != cardSuit && Card.Suit.JOKER_RIGHT != cardSuit )
				{
					key += "_";
					key += GetValueString( cardValue );
				}

				return key;
			}

			/// <summary>
			/// A suit missing from the switch yields an empty string, giving a key such as
			/// "Card__A" that matches nothing, so GetTexture returns null.
			/// </summary>
			string GetSuitString( Card.Suit cardSuit )
			{
				string value = string.Empty;

				switch( cardSuit )
				{
				case Card.Suit.CLUBS: value = "Club"; break;
				case Card.Suit.SPADES: value = "Spade"; break;
				case Card.Suit.HEARTS: value = "Heart"; break;
				case Card.Suit.DIAMONDS: value = "Diamond"; break;
				case Card.Suit.JOKER_LEFT: value = "LeftJoker"; break;
				case Card.Suit.JOKER_RIGHT: value = "RightJoker"; break;
				}

				return value;
			}

			/// <summary>
			/// Most values are shifted by one, so 1 gives "2" and 9 gives "10". Value 13 logs an
			/// error and keeps "undefined". Out-of-range values such as -1 ("0") or 14 ("15")
			/// produce keys that match no texture.
			/// </summary>
			string GetValueString( int cardValue )
			{
				string value = "undefined";

				switch( cardValue )
				{
				case 0: value = "A"; break;
				case 10: value = "J"; break;
				case 11: value = "Q"; break;
				case 12: value = "K"; break;

				case 13:
					// Depends on the DeckManager singleton instance existing when a bad value is
					// looked up.
					DeckManager.instance.m_debug.LogError( "Should never request value of Joker" );
					break;

				default: value = ( cardValue + 1 ).ToString(); break;
				}

				return value;
			}
        }

		// The default level of debug feedback from this manager.
		const DebugFilter.Level		DEBUG_LEVEL		= DebugFilter.Level.WARNINGS;
		// The default level of debug feedback from this manager.
		const DebugFilter.Detail	DEBUG_DETAIL	= DebugFilter.Detail.FUNCTION;
		// The default level of debug feedback from this manager.
		const DebugFilter.Output	DEBUG_OUTPUT	= DebugFilter.Output.UI_LOG;
		// The timeout on downloading bundles.
		const int					DOWNLOAD_TIMEOUT	= 0;						// 0 for no limit.

		/// <summary>
		/// Loaded from ConfigManager at the start of LoadDecks. It is not read again after loading.
		/// </summary>
		DeckConfig	m_config		= null;								// The deck configuration.
		/// <summary>
		/// Set by either load delegate when the default deck loads. It stays null if neither the
		/// CDN nor the resource path succeeds.
		/// </summary>
		Deck		m_defaultDeck	= null;								// The default deck of cards.
		/// <summary>
		/// Chosen at the end of LoadDecks and replaced by EquipDeck.
		/// </summary>
		Deck		m_currentDeck	= null;								// The current deck of cards.

		/// <summary>
		/// Keyed by m_info.m_name and filled only by the two load delegates. Dictionary.Add throws
		/// if two loaded decks share a name.
		/// </summary>
		Dictionary< string, Deck >	m_decks	= new Dictionary< string, Deck >();

		/// <summary>
		/// Passes the debug constants above to the base manager, which provides m_debug.
		/// </summary>
		public DeckManager() : base( DEBUG_LEVEL, DEBUG_DETAIL, DEBUG_OUTPUT )
		{
        }

		/// <summary>
		/// Null until loading has produced a default deck.
		/// </summary>
		public Deck defaultDeck { get {
			return( m_defaultDeck );
		} }
		/// <summary>
		/// Falls back to the default the first time it is read while no deck is set. It can still
		/// return null if no default has loaded.
		/// </summary>
		public Deck currentDeck { get {
			if( null == m_currentDeck )
			{
				m_currentDeck = m_defaultDeck;
			}
			return( m_currentDeck );
		} }

		/// <summary>
		/// The descriptor built here becomes the asset info in NewLoadParameters, which the load
		/// delegates use in their log messages.
		/// </summary>
		public static AppAssetInfo BundleInfo( string deckName )
		{
			return( new AppAssetInfo( FEATURE, deckName,
				AppManager.Format.BUNDLE, AppManager.Variant.TARGET_VERSION ) );
		}

		// Initialize all the data for this game.
		public void Initialize( CoroutineTracker tracker, object parameter, CoroutineManager.Callback callback )
		{
			// Schedules LoadDecks with DOWNLOAD_TIMEOUT and passes the caller's tracker, parameter
			// and callback to CoroutineManager.
			CoroutineManager.instance.AddCoroutineCallback( tracker, parameter, DOWNLOAD_TIMEOUT, LoadDecks, callback );
		}

		/// <summary>
		/// An unknown name logs an error and returns the default deck, which is null before loading
		/// finishes.
		/// </summary>
		public Deck GetDeck( string deckName )
		{
			if( m_decks.ContainsKey( deckName ) )
			{
				return( m_decks[ deckName ] );
			}
			else
			{
				m_debug.LogError( "Get unknown deck: " + deckName );

				return( m_defaultDeck );
			}
		}

		/// <summary>
		/// Copies the loaded decks into a new array, so sorting it does not touch m_decks.
		/// </summary>
		public Deck[] GetDecks()
		{
			Deck[] decks = new Deck[ m_decks.Count ];
			m_decks.Values.CopyTo( decks, 0 );

			// Sorts ascending by purchase priority, with nulls at the end. For example, priorities
			// 3 and 7 give 3 - 7 = -4, so the deck with priority 3 comes first. The comparison
			// assumes every non-null deck has config, info and purchase data.
			System.Array.Sort( decks, ( Deck a, Deck b )=> {
				if( null == a && null == b ) { return 0; }
				if( null == a ) { return 1; }
				if( null == b ) { return -1; }
				// Reversed to display lowest priority first in the store.
				return( a.config.m_info.m_purchase.m_priority - b.config.m_info.m_purchase.m_priority );
			} );

			return( decks );
		}

		/// <summary>
		/// Does a linear search comparing deckId with the store id for the current platform; the
		/// first match in dictionary order wins. If nothing matches, it logs an error and returns
		/// the default deck.
		/// </summary>
		public Deck GetDeckById( string deckId )
		{
			if( null != m_decks )
			{
				foreach( KeyValuePair< string, Deck > pair in m_decks )
				{
					Deck			deck = pair.Value;
					PurchaseData.Platform	platform = deck.config.m_info.m_purchase.GetPlatform( AppManager.currentPlatform );

					if( platform.m_storeId == deckId )
					{
						return( deck );
					}
				}
			}

			m_debug.LogError( "Get unknown deck Id: " + deckId );

			return( m_defaultDeck );
		}

		// Choose a deck, remember it in the profile, and notify listeners.
		public bool EquipDeck( Deck deck )
		{
			// Only a deck already in m_decks is accepted. Deck does not override Equals here, so
			// the check compares references. Another object built from the same config is
			// rejected.
			if( null != deck && m_decks.ContainsValue( deck ) )
			{
				m_debug.Log( "Equip deck: " + deck.config.m_info.m_name );
				ProfileManager.instance.SetString( ProfileEnum.EQUIPPED_DECK, deck.config.m_info.m_name );

				// Equipping also marks the deck as owned when it has an owned key. A
				// Christmas-type deck also sets the achievement value and saves at once, before
				// the general save below.
				if( deck.config.m_info.m_ownedKey != ProfileEnum.NONE )
				{
					ProfileManager.instance.SetBool( deck.config.m_info.m_ownedKey, true );

                    if( deck.deckType == DeckType.CHRISTMAS )
                    {
						ProfileManager.instance.SetInt( ProfileEnum.CHRISTMAS_ACHIEVEMENT, 1 );
						ProfileManager.instance.Save();
                    }
				}

                // The profile is saved before m_currentDeck changes and before the event is
                // raised. Listeners therefore see the new choice already stored.
                ProfileManager.instance.Save();

				AnalyticsManager.instance.AppFlowDeckEquipped( deck.config.m_info.m_name );

				m_currentDeck = deck;

				if( null != DeckEquipped )
				{
					DeckEquipped( deck );
				}

				return( true );
			}
			else
			{
				m_debug.LogError( "Equip unknown deck: " + ( null != deck ? deck.config.m_info.m_name : "<null>" ) );

				return( false );
			}
		}

		/// <summary>
		/// Raised only by EquipDeck after m_currentDeck has been updated, with the equipped deck as
		/// the argument.
		/// </summary>
		public event System.Action< Deck >	DeckEquipped;

		/// <summary>
		/// Picks a deck whose canAiUse is true. Count walks the filtered sequence once, and
		/// ElementAt walks it again up to the index. The integer Random.Range excludes its upper
		/// bound, so a count of 3 gives index 0, 1 or 2. If no deck qualifies, it returns the
		/// default deck.
		/// </summary>
		public Deck RandomAiDeck()
		{
			if( null != m_decks )
			{
				var enum_decks = System.Linq.Enumerable.Select( m_decks, ( KeyValuePair< string, DeckManager.Deck > p )=>
				{
					return( p.Value );
				} );

				var refined_with_can_ai_use = System.Linq.Enumerable.Where( enum_decks, ( DeckManager.Deck d )=>
				{
					return( d.canAiUse );
				} );

				int count = System.Linq.Enumerable.Count( refined_with_can_ai_use );

				if( count > 0 )
				{
					int index = UnityEngine.Random.Range( 0, count );

					return( System.Linq.Enumerable.ElementAt( refined_with_can_ai_use, index ) );
				}
			}

			return( m_defaultDeck );
		}

		/// <summary>
		/// Starts a bundle load for each configured deck under one child tracker. CdnLoadDelegate
		/// and ResourceLoadDelegate fill m_decks and m_defaultDeck as each load completes.
		/// Selecting the equipped deck happens only after the wait below.
		/// </summary>
		IEnumerator LoadDecks( CoroutineIterator iterator )
		{
			m_config = ConfigManager.instance.GetConfig< DeckConfig >( DeckConfig.AssetInfo() );

			CoroutineTracker childTracker = iterator.childOrNewTracker;

			foreach( DeckConfig.Deck deck in m_config.m_decks )
			{
				// state is kept only for the error message; GetBundle reads currentState again
				// itself.
				AppManager.State state = AppManager.instance.currentState;

				AppBundleInfo deckBundle = deck.GetBundle( AppManager.instance.currentState );

				if( null != deckBundle )
				{
					// The deck and its bundle info travel inside the load parameters, so
					// CdnLoadDelegate can tell which config entry each result belongs to.
					AppManager.instance.LoadBundleCacheOrCdn( childTracker, NewLoadParameters( deck, deckBundle ),
						DOWNLOAD_TIMEOUT, CdnLoadDelegate );
				}
        		else
				{
					m_debug.LogError( "No deck " + deck.m_info.m_name + " target " + state.ToString() );
				}
			}

			// Yields one frame at a time until the child tracker is no longer busy, so the
			// equipped deck is not chosen while loads are still pending.
			while( childTracker.isBusy ) { yield return null; }

            // Choosing a deck needs a loaded default; without one, this logs an error and leaves
            // m_currentDeck unchanged.
            if( null != m_defaultDeck && m_decks.Count > 0 )
			{
				string deckName = ProfileManager.instance.GetString( ProfileEnum.EQUIPPED_DECK );

				// A missing or unknown profile name resets the choice to the default deck and
				// saves the profile. For example, this happens when the saved deck failed to
				// download this session.
				if( null == deckName || !m_decks.ContainsKey( deckName ) )
				{
					m_debug.LogWarning( "Profile deck is invalid: " + ( deckName != null ? deckName : "<null>" ) );
					m_currentDeck = m_defaultDeck;
					ProfileManager.instance.SetString( ProfileEnum.EQUIPPED_DECK, m_currentDeck.config.m_info.m_name );
					ProfileManager.instance.Save();
				}
				else
				{
                    m_currentDeck = m_decks[ deckName ];
				}

				m_debug.LogVerbose( "Initially equipped deck: " + m_currentDeck.config.m_info.m_name );
            }
			else
			{
            	m_debug.LogError( "No default deck loaded: " + m_decks.Count );
			}
		}

		// Called when an attempt has been made to download a deck bundle.
		void CdnLoadDelegate( CoroutineInterface routine )
		{
			// parameters.data holds the DeckConfig.Deck that NewLoadParameters stored, which links
			// the result to its config entry.
			AppManager.LoadBundleParameters parameters = routine.parameter as AppManager.LoadBundleParameters;
			DeckConfig.Deck deck = parameters.data as DeckConfig.Deck;

			if( AppManager.LoadResult.LOADED == parameters.result )
			{
				DeckData deckData = AppManager.instance.GetBundleMainComponent< DeckData >( parameters.bundle );
				if( null != deckData )
				{
					Deck newDeck = new Deck( deck, deckData );
					// Decks are stored under their config name, the same key GetDeck and the
					// profile use.
					m_decks.Add( deck.m_info.m_name, newDeck );
					if( deck.m_info.m_default )
					{
						m_defaultDeck = newDeck;
					}
					m_debug.Log( "Deck " + parameters.assetInfo.name + " download succeeded" );
				}
				else
				{
					m_debug.LogError( "Deck " + parameters.assetInfo.name + " data extract failed" );
				}
			}
			else if( AppManager.LoadResult.NO_NETWORK != parameters.result )
			{
				m_debug.LogWarning( "Deck " + parameters.assetInfo.name + " download failed: " + parameters.result );
			}
			else
			{
				m_debug.Log( "Deck " + parameters.assetInfo.name + " download skipped without Internet" );
			}

			// Load the default deck resources of all else failed.
			if( deck.m_info.m_default && null == m_defaultDeck )
			{
				// When the default deck has not loaded yet, it falls back to local resources. Only
				// the default deck takes this path. It reuses the same parameters and the
				// routine's tracker, and ResourceLoadDelegate handles the result.
				AppManager.instance.LoadBundleResource( routine.tracker, parameters, DOWNLOAD_TIMEOUT, ResourceLoadDelegate );
			}
		}

		// Called when an attempt has been made to load the default deck from resources.
		void ResourceLoadDelegate( CoroutineInterface routine )
		{
			// Sets m_defaultDeck and adds it to m_decks only when both the resource bundle and its
			// DeckData exist; otherwise it only logs an error.
			AppManager.LoadBundleParameters parameters = routine.parameter as AppManager.LoadBundleParameters;
			DeckConfig.Deck deck = parameters.data as DeckConfig.Deck;

			if( null != parameters.bundle )
			{
				DeckData deckData = AppManager.instance.GetBundleMainComponent< DeckData >( parameters.bundle );

				if( null != deckData )
				{
					m_defaultDeck = new Deck( deck, deckData );
					// Stored under the same config name as a CDN-loaded deck would use.
					m_decks.Add( deck.m_info.m_name, m_defaultDeck );
					m_debug.Log( "Default deck resource loaded " + parameters.assetInfo.name );
				}
				else
				{
					m_debug.LogError( "Defult deck resource " + parameters.assetInfo.name + " main asset missing" );
				}
			}
			else
			{
				m_debug.LogError( "Defult deck resource " + parameters.assetInfo.name + " resource missing" );
			}
		}

		/// <summary>
		/// Bundles the deck's asset info, its bundle info and its config entry into one object.
		/// Both load delegates read all three back from it.
		/// </summary>
		AppManager.LoadBundleParameters NewLoadParameters( DeckConfig.Deck deck, AppBundleInfo deckBundle )
		{
			return( new AppManager.LoadBundleParameters( BundleInfo( deck.m_info.m_name ), deckBundle, deck ) );
		}
    }
}
