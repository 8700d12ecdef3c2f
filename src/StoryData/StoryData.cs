/*
 * Turns loosely typed dictionary data into a story scenario model. Scenario parses character,
 * Spine and image entries into lookups keyed by idname and reads asset name lists. It also builds
 * an ordered list of Command objects, which NextCommand walks with a cursor. Command flattens one
 * step's fields, splits its comma-separated anim and key=value args strings, and offers typed
 * getters for optional arguments. BootParam carries the options and callbacks a story scene starts
 * with.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace StoryData {
	
	public class Image {
		public string idname;
		public string assetName;
		public string objName;

		public StoryImage frame;

		/// <summary>
		/// A null dictionary throws. A missing key leaves its field null, and values are stored
		/// through ToString.
		/// </summary>
		public Image( IDictionary<string, object> data ) {
			object obj;

			if( data.TryGetValue( "idname", out obj ) ) {
				idname = obj.ToString();
			}
			if( data.TryGetValue( "assetname", out obj ) ) {
				assetName = obj.ToString();
			}
			if( data.TryGetValue( "objname", out obj ) ) {
				objName = obj.ToString();
			}
		}
	}

	public class Spine {
		public string idname;
		public string assetName;
		public string objName;
		/// <summary>
		/// Stays null until LoadAsset runs; StoryChar.Effect passes this value to
		/// SpineUtility.Create.
		/// </summary>
		public SpineUtility.SpineAsset spineAsset;

		public Spine( IDictionary<string, object> data ) {
			object obj;

			if( data.TryGetValue( "idname", out obj ) ) {
				idname = obj.ToString();
			}
			if( data.TryGetValue( "assetname", out obj ) ) {
				assetName = obj.ToString();
			}
			if( data.TryGetValue( "objname", out obj ) ) {
				objName = obj.ToString();
			}
		}

		public void LoadAsset( AssetBundleLoader loader ) {
			SpineUtility.SpineAssetDirect sa = new SpineUtility.SpineAssetDirect( assetName, objName );
			spineAsset = SpineUtility.Load( sa, loader );
		}
	}

	public class Char {
		public string idname;
		public string name;
		public string assetName;
		public string objName;
		public StoryChar frame;

		public Char( IDictionary<string, object> data ) {
			object obj;

			if( data.TryGetValue( "idname", out obj ) ) {
				idname = obj.ToString();
			}
			if( data.TryGetValue( "name", out obj ) ) {
				name = obj.ToString();
			}
			if( data.TryGetValue( "assetname", out obj ) ) {
				assetName = obj.ToString();
			}
			if( data.TryGetValue( "objname", out obj ) ) {
				objName = obj.ToString();
			}
		}
	}

	public class Command {
		public string name;
		public string target;
		public string targetType;
		public List<string> targetList = new List<string>();
		public Vector2 pos;
		public float time;
		/// <summary>
		/// Defaults to 1, not 0, so a command without a scale still reports 1.
		/// </summary>
		public float scale = 1f;
		public List<string> anims = new List<string>();
		public Dictionary<string, string> args = new Dictionary<string, string>();

		public string voice;

		public string cname;
		public BOXTYPE boxType;
		public string text;

		private static char[] argseparator = new char[]{ ',' };
		private static char[] paramseparator = new char[]{ '=' };

		public Command( IDictionary<string, object> data ) {
			object obj;

			float x = 0f;
			float y = 0f;

			if( data.TryGetValue( "command", out obj ) ) {
				name = obj.ToString();
			}
			
			if( data.TryGetValue( "target", out obj ) ) {
				target = obj.ToString();
			}

			if( data.TryGetValue( "targettype", out obj ) ) {
				targetType = obj.ToString();
			}

			if( data.TryGetValue( "targets", out obj ) ) {
				// The targets value must be an object array; anything else throws
				// InvalidCastException.
				var targets = (object[])obj;
				foreach( var tg in targets ) {
					targetList.Add( tg.ToString() );
				}
			}

			if( data.TryGetValue( "xpos", out obj ) ) {
				// A numeric value is turned into text with the invariant culture and parsed back,
				// so 1.5 and "1.5" both give 1.5.
				x = ToFloat( System.Convert.ToString( obj, System.Globalization.CultureInfo.InvariantCulture ) );
			}

			if( data.TryGetValue( "ypos", out obj ) ) {
				y = ToFloat( System.Convert.ToString( obj, System.Globalization.CultureInfo.InvariantCulture ) );
			}
			// Missing coordinates count as 0, and StoryChar and StoryImage treat (0, 0) on a later
			// show as no new position.
			pos = new Vector2( x, y );

			if( data.TryGetValue( "scale", out obj ) ) {
				scale = ToFloat( System.Convert.ToString( obj, System.Globalization.CultureInfo.InvariantCulture ) );
			}

			if( data.TryGetValue( "anim", out obj ) ) {
				var anm = obj.ToString();
				// "idle,,talk" gives [idle, talk], because empty entries are dropped.
				foreach( var a in anm.Split( argseparator, StringSplitOptions.RemoveEmptyEntries ) ) {
					anims.Add( a );
				}
			}

			if( data.TryGetValue( "time", out obj ) ) {
				time = ToFloat( System.Convert.ToString( obj, System.Globalization.CultureInfo.InvariantCulture ) );
			}
			if( data.TryGetValue( "voice", out obj ) ) {
				voice = obj.ToString();
			}
			if( data.TryGetValue( "cname", out obj ) ) {
				cname = obj.ToString();
			}
			if( data.TryGetValue( "boxtype", out obj ) ) {
				boxType = ToBoxType( obj.ToString() );
			}
			if( data.TryGetValue( "text", out obj ) ) {
				text = obj.ToString();
			}

			if( data.TryGetValue( "args", out obj ) ) {
				var argstring = obj.ToString();
				// "depth=3,flip=1" gives args {depth: 3, flip: 1}. Entries without both a key and
				// a value, such as "flip" or "=1", are skipped, and "a=1=2" keeps a=1. A repeated
				// key makes Dictionary.Add throw ArgumentException.
				var kvs = argstring.Split( argseparator, StringSplitOptions.RemoveEmptyEntries );

				foreach( var kv in kvs ) {
					var param = kv.Split( paramseparator, StringSplitOptions.RemoveEmptyEntries );
					if( ( param != null ) && 1 < param.Length && ( string.IsNullOrEmpty( param[ 0 ] ) == false ) && ( string.IsNullOrEmpty( param[ 1 ] ) == false ) ) {
						args.Add( param[ 0 ], param[ 1 ] );
					}
				}
			}
		}

		/// <summary>
		/// Returns defVal, an empty string unless given, when the key is absent.
		/// </summary>
		public string GetArgs( string key, string defVal = "" ) {
			if( args.ContainsKey( key ) ) {
				return args[ key ];
			}
			return defVal;
		}

		public Color GetColorOption( Color defColor ) {
			Color color;
			// Unity's HTML colour parser takes forms such as "#RRGGBB" or colour names; an
			// unparseable value falls back to defColor.
			if( args.ContainsKey( "color" ) && ColorUtility.TryParseHtmlString( args[ "color" ], out color ) ) {
				return color;
			}
			return defColor;
		}

		public NGUIText.Alignment GetTextAlignOption( NGUIText.Alignment defAlign ) {
			if( args.ContainsKey( "align" ) ) {
				// Matching is case-sensitive, and any other value falls back to defAlign.
				switch( args[ "align" ] ) {
				case "center": return NGUIText.Alignment.Center;
				case "left": return NGUIText.Alignment.Left;
				case "right": return NGUIText.Alignment.Right;
				}
			}
			return defAlign;
		}

		/// <summary>
		/// An empty or missing string gives 0. Malformed text throws, and the parse follows the
		/// invariant culture's number format.
		/// </summary>
		public float ToFloat( string data ) {
			float ret = 0f;
			if( string.IsNullOrEmpty( data ) == false ) {
				ret = float.Parse( data, System.Globalization.CultureInfo.InvariantCulture );
			}
			return ret;
		}

		public BOXTYPE ToBoxType ( string data )
		{
			// An empty value gives NONE. Other text is parsed as an integer and cast without a
			// range check, and non-numeric text throws.
			BOXTYPE ret = BOXTYPE.NONE;
			if (string.IsNullOrEmpty (data) == false) {
				ret = (BOXTYPE)int.Parse (data);
			}
			return ret;
		}
	}

	public class ServerInfo {
		public string movieUrl;

		public ServerInfo(IDictionary<string, object> data) {
			object obj;

			if( data.TryGetValue( "movieurl", out obj ) ) {
				movieUrl = obj.ToString();
			}
		}
	}

	public class Scenario {
		public string name;

		public ServerInfo serverInfo;

		/// <summary>
		/// Keyed by idname. A repeated or missing idname makes Dictionary.Add throw, which aborts
		/// construction.
		/// </summary>
		public Dictionary<string, Char> chars = new Dictionary<string, Char>();
		public Dictionary<string, Spine> spines = new Dictionary<string, Spine>();
		public Dictionary<string, Image> images = new Dictionary<string, Image>();

		public List<string> bgs= new List<string>();
		public List<string> bgms= new List<string>();
		public List<string> ses = new List<string>();
		public List<string> voice = new List<string>();

		public List<Command> commands = new List<Command>();

		/// <summary>
		/// -1 means no command has been taken yet, so the first NextCommand returns commands[0],
		/// and CurrentCommand returns null before that.
		/// </summary>
		int current = -1;
		
		public Scenario( IDictionary<string, object> data ) {
			object obj;

			if( data.TryGetValue( "name", out obj ) ) {
				name = obj.ToString();
			}

			if( data.TryGetValue( "character", out obj ) ) {
				var chars = (object[])obj;
				foreach( var ch in chars ) {
					// A non-dictionary entry becomes null here, and the Char constructor throws on
					// it.
					var newChar = new Char( ch as IDictionary<string, object> );
					this.chars.Add( newChar.idname, newChar );
				}
			}

			if( data.TryGetValue( "spines", out obj ) ) {
				var spines = (object[])obj;
				foreach( var ch in spines ) {
					var newSpine = new Spine( ch as IDictionary<string, object> );
					this.spines.Add( newSpine.idname, newSpine );
				}
			}

			if( data.TryGetValue( "images", out obj ) ) {
				var images = (object[])obj;
				foreach( var im in images ) {
					var newImage = new Image( im as IDictionary<string, object> );
					this.images.Add( newImage.idname, newImage );
				}
			}

			if( data.TryGetValue( "bgassets", out obj ) ) {
				var bgasts = (object[])obj;
				foreach( var id in bgasts ) {
					bgs.Add( id.ToString() );
				}
			}
			if( data.TryGetValue( "bgms", out obj ) ) {
				var bgms = (object[])obj;
				foreach( var id in bgms ) {
					this.bgms.Add( id.ToString() );
				}
			}
			if( data.TryGetValue( "ses", out obj ) ) {
				var ses = (object[])obj;
				foreach( var id in ses ) {
					this.ses.Add( id.ToString() );
				}
			}

			if( data.TryGetValue( "voice", out obj ) ) {
				var voices = (object[])obj;
				foreach( var id in voices ) {
					this.voice.Add( id.ToString() );
				}
			}

			if( data.TryGetValue( "scenario", out obj ) ) {
				var comms = (object[])obj;
				foreach( var comm in comms ) {
					// Commands keep their order from the scenario array.
					commands.Add( new Command( comm as IDictionary<string, object> ) );
				}
			}

			if( data.TryGetValue( "svrinfo", out obj ) ) {
				serverInfo = new ServerInfo( obj as IDictionary<string, object> );
			}
		}

		/// <summary>
		/// An empty or unknown name returns null instead of throwing; GetSpine and GetImage work
		/// the same way.
		/// </summary>
		public Char GetChar( string name ) {
			if( string.IsNullOrEmpty( name ) == false ) {
				Char ret;
				if( chars.TryGetValue( name, out ret ) ) {
					return ret;
				}
			}
			return null;
		}

		public Spine GetSpine( string name ) {
			if( string.IsNullOrEmpty( name ) == false ) {
				Spine ret;
				if( spines.TryGetValue( name, out ret ) ) {
					return ret;
				}
			}
			return null;
		}

		public Image GetImage( string name ) {
			if( string.IsNullOrEmpty( name ) == false ) {
				Image ret;
				if( images.TryGetValue( name, out ret ) ) {
					return ret;
				}
			}
			return null;
		}

		public Command NextCommand() {

			current++;
			
			// Past the end, every call returns null while current keeps rising, so CurrentCommand
			// also returns null from then on.
			if( 0 <= current && current < commands.Count ) {
				return commands[ current ];
			}

			return null;
		}

		public Command CurrentCommand() {
			
			if( 0 <= current && current < commands.Count ) {
				return commands[ current ];
			}
			return null;
		}
	}

	public class BootParam {
		public delegate void OnFinishedCallback();
		public delegate void OnEventCallback( string name, Command cmd, ServerInfo info );

		public string scenarioName;
		public string chapterCName;
		public string chapterCaption;
		public string chapterTitle;
		public string areaCaption;
		public string areaName;
		public object nextSceneParam;
		public SceneId nextSceneId = SceneId.None;

		public int debugBg;

		public OnFinishedCallback onFinished;
		public OnFinishedCallback onStart;
		public OnEventCallback onEvent;

		public bool isTutorial;
		
		public bool disableSkip;

		public bool checkLoadData;
		/// <summary>
		/// Defaults to true; StoryDebug sets it to false when it starts a story.
		/// </summary>
		public bool isNoNeedToCheckSkip = true;
	}

}
