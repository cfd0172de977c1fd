/*
 * Runs the open wormhole: it spawns enemies at a fixed cadence, drives the gauge and effects, and
 * closes the wormhole when its time runs out. Initialize copies the inspector settings into static
 * fields and an ID map so that static methods can reach them. SetUp resumes a wormhole from given
 * times, SetCurrentID opens one now, and Update advances it each frame. A CurrentID of 0 means no
 * wormhole is open.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// SpecialWormHole 用のデータは、ステージのいずれかに１件設定してください.
/// </summary>
public class WormHoles : EL_Singleton<WormHoles>
{
	public	const	int		ITEM_MAX = 999;

	private	const	string	WORM_HOLE_PATH_FORMAT = "Objects/WormHoles/WormHole_{0:000}";	// To use future.

	public int				FeverID;
	public int				SpecialID;
	public WormHoleGage		WormHoleGageObject;

	public Transform		TransportEffect;
	public GameObject		FeverTimeEffect;	// To use future.
	public GameObject[]		Crystals;			// To use future.

	public WormHole[]		WormHoleList;

	// For fast calculate.
	private static WormHoleGage				sWormHoleGage;

	// SpecialWormHole.
	private static int						sSpecialID;

	// FeverTime.
	private static int						sFeverID;
	private static GameObject				sFeverTimeEffect;
	private        bool						mIsFeverTime;

	// To use future.
	private static GameObject				sCrystal;
	private static Transform				sWormHoleEffect;
	private        Transform				mWormHoleEffect;

	// Properties.
	private static Dictionary<int, WormHole>	sWormHoleMap = null;
	public static bool							IsAvailableCurrent
	{
		get;
		private set;
	}
	public static System.DateTime				CalculateTime
	{
		get;
		private set;
	}
	public static System.DateTime				AvailableTime
	{
		get;
		private set;
	}
	public static float							GaugeRate
	{
		get;
		private set;
	}
	public static int	CurrentID
	{
		get;
		private set;
	}
	public static WormHole[]	WormHoleParams
	{
		get;
		private set;
	}
	public static int			SpecialCrystalCount
	{
		get;
		private set;
	}
	public static void SetSpecialCrystalCount(int iCount)
	{
		SpecialCrystalCount = iCount;
	}
	public static int AddSpecialCrystal(int iCount)
	{
		// The stock stays within 0 to 999, so 998 + 5 gives 999.
		SetSpecialCrystalCount( Mathf.Clamp( SpecialCrystalCount + iCount, 0, ITEM_MAX ) );
		return SpecialCrystalCount;
	}

	public static void SetUp(int iID, System.DateTime iCalculateTime, System.DateTime iAvailableTime)
	{
		CurrentID = iID;
		CalculateTime = iCalculateTime;
		AvailableTime = iAvailableTime;

		// Availability is judged against the wall clock, so a wormhole whose end time has passed
		// is restored as closed and spawns no crystal.
		IsAvailableCurrent = ( System.DateTime.Now < AvailableTime );

		if( IsAvailableCurrent == true )
		{
			CreateCrystal();
		}
	}

	public static void SetCurrentID(int iID, bool iIsStartup)
	{
		// Outside startup, opening the special wormhole costs one special crystal. With none left,
		// the call changes nothing.
		if( iIsStartup == false )
		{
			if( iID == sSpecialID )
			{
				if( SpecialCrystalCount <= 0 )
					return;

				AddSpecialCrystal( -1 );
			}
		}

		// Before Initialize, only the ID is recorded. After it, any current wormhole is reset
		// first, and an ID not in the map leaves no wormhole open.
		if( WormHoleParams == null )
		{
			CurrentID = iID;
		}
		else
		{
			Reset();

			if( sWormHoleMap.ContainsKey( iID ) == true )
			{
				WormHole	wormHole = sWormHoleMap[iID];
				System.DateTime	now = System.DateTime.Now;
				CurrentID = iID;
				CalculateTime = now;
				AvailableTime = now.AddSeconds( wormHole.AvailableSeconds );
				IsAvailableCurrent = true;

				CreateCrystal();
			}
		}
	}
	private static void CreateCrystal()
	{
		if( sWormHoleMap.ContainsKey( CurrentID ) == false )
			return;
		WormHole	wormHole = sWormHoleMap[CurrentID];
		if( wormHole.Crystal == null )
			return;

		// The crystal is placed at (0, 1, 0) and kept in sCrystal so that Reset and expiry can
		// destroy it.
		sCrystal = (GameObject)Instantiate( wormHole.Crystal, Vector3.zero + Vector3.up * ( 1.0f ), Quaternion.identity );
	}
	public static WormHole GetCurrentWormHole()
	{
		return GetWormHole( CurrentID );
	}
	public static WormHole GetWormHole(int iID)
	{
		return sWormHoleMap.ContainsKey( iID ) ? sWormHoleMap[iID] : null;
	}
	public static bool IsFeverTime()
	{
		return ( CurrentID == sFeverID && IsAvailableCurrent == true );
	}

	// Use this for initialization
	protected override void Initialize ()
	{
		WormHoleParams = WormHoleList;
		sWormHoleMap = new Dictionary<int, WormHole>();
		CurrentID = 0;
		IsAvailableCurrent = false;
		CalculateTime = System.DateTime.Now;
		AvailableTime = CalculateTime;
		GaugeRate = 0.0f;

		sWormHoleGage			= WormHoleGageObject;
		sSpecialID				= SpecialID;
		sFeverID				= FeverID;
		sFeverTimeEffect		= FeverTimeEffect;
		sWormHoleEffect			= TransportEffect;
		for( int index = 0; index < WormHoleParams.Length; ++index )
		{
			int		wormHoleID = WormHoleParams[index].ID;
			// IDs must be positive and unique. A bad ID is logged, and a duplicate then makes
			// Dictionary.Add throw ArgumentException.
			if( wormHoleID <= 0 )
				Debug.LogError(string.Format( "WormHoles : ID[{0}] is invalid.", wormHoleID));
			if( sWormHoleMap.ContainsKey( wormHoleID ) == true )
				Debug.LogError(string.Format( "WormHoles : Duplicate to ID[{0}].", wormHoleID));

			sWormHoleMap.Add( wormHoleID, WormHoleParams[index] );
		}
	}

	public static void Reset()
	{
		CurrentID = 0;
		GaugeRate = 0.0f;
		IsAvailableCurrent = false;
		if( sWormHoleGage != null )
		{
			sWormHoleGage.SetRate( GaugeRate, true );
		}
		if( sCrystal != null )
		{
			DestroyImmediate( sCrystal );
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// While a menu, scenario or dialog is open, nothing advances. Because timing uses
		// DateTime.Now, the spawns that fell due meanwhile are caught up once play resumes.
		if( GameManager.GetInstance().IsOpenMenu == true )
			return;
		if( GameManager.GetInstance().IsScenario() == true )
			return;
		if( GUIManager.IsOpenDialog() == true )
			return;
		// Fever.
		if( mIsFeverTime != IsFeverTime() )
		{
			sFeverTimeEffect.gameObject.SetActiveRecursively( IsFeverTime() );
			mIsFeverTime = IsFeverTime();
		}

		WormHole	wormHole = sWormHoleMap.ContainsKey( CurrentID ) ? sWormHoleMap[CurrentID] : null;
		// When no wormhole matches, including when CurrentID is 0, Reset runs every frame.
		if( wormHole == null )
		{
			Reset();
			return;
		}

		// ワームホール時間チェック.
		System.DateTime	now = System.DateTime.Now;
		// Clamping now to the end time stops spawns after expiry and makes now == AvailableTime
		// the closing test below.
		if( now >= AvailableTime )
		{
			now = AvailableTime;
		}

		// 出現時間チェック.
		double		genSpan = wormHole.CalculateGenerateSpan();
		System.TimeSpan	timeSpanSum = ( now - CalculateTime );
		// This loop catches up on spawns. With a 5 s span and CalculateTime 12 s behind, two slots
		// run, CalculateTime advances 10 s and the 2 s remainder carries over. A slot is used up
		// even when the enemy cap blocks the spawn.
		while( timeSpanSum.TotalSeconds >= genSpan )
		{
			// Time
			CalculateTime = CalculateTime.AddSeconds( genSpan );

			// Enemy
			Transporter	transporter = null;
			if( Enemies.AppearCount < Enemies.ENEMY_MAX )
			{
				transporter = Enemies.Generate( CalculateTime );
			}

			// Transport V. CAUTION : 決定した敵がワームホール現出可能か？.
			if( transporter != null )
			{
				// After the transport, a regular wormhole adds a small effect at the enemy, while
				// special and fever wormholes use the single large effect below.
				transporter.Transport();

				// HACK : FeverTime, SpecialWormHole 時は、個別のエフェクト.
				if( CurrentID != SpecialID && CurrentID != FeverID )
				{
					// Worm Hole Effect.
					CreateWormHoleEffect( transporter.transform.position );
				}
			}

			timeSpanSum = ( now - CalculateTime );
		}

		// FeverTime, SpecialWormHole.
		if( CurrentID == SpecialID || IsFeverTime() == true )
		{
			// The large effect is made once, stretched 6x wide and 3x tall, and plays the Fever or
			// Special clip.
			if( mWormHoleEffect == null )
			{
				// Worm Hole Effect.
				mWormHoleEffect = CreateWormHoleEffect( Vector3.zero );

				Vector3			localScale = mWormHoleEffect.localScale;
				localScale.x *= 6.0f;
				localScale.y *= 3.0f;
				localScale.z *= 6.0f;
				mWormHoleEffect.localScale = localScale;

				Animation		effect = mWormHoleEffect.GetComponentInChildren<Animation>();
				effect.Play( CurrentID == FeverID ? "Fever" : "Special" );
			}
		}

		// 消滅時間チェック.
		timeSpanSum = ( AvailableTime - now );	// ゲージ表示用の時間計算を再利用.
		GaugeRate = (float)wormHole.GetAvailablePercent( timeSpanSum.TotalSeconds );
		// This is true only when now was clamped above, that is, when the wormhole has expired.
		if( now == AvailableTime )
		{
			CurrentID = 0;
			IsAvailableCurrent = false;

			// Crystal.
			if( sCrystal != null )
			{
				DestroyImmediate( sCrystal );
			}

			// Worm Hole Effect.
			if( mWormHoleEffect != null )
			{
				Animation		effect = mWormHoleEffect.GetComponentInChildren<Animation>();
				if( effect.IsPlaying( "Fever" ) == true )
				{
					// Jumping to 95% of the clip lets the fever animation finish almost at once.
					effect[ "Fever" ].time = ( effect[ "Fever" ].length * 0.95f );	// End animation.
				}
			}
		}

		// Worm Hole Gage
		if( sWormHoleGage != null )
		{
			// The special wormhole's gauge is set at once while other gauges ease, and the gauge
			// shows only while a wormhole is open.
			sWormHoleGage.SetRate( GaugeRate, CurrentID == sSpecialID ? true : false );
			sWormHoleGage.SetEnable( IsAvailableCurrent );
		}
	}
	
	/// <summary>
	/// Instantiates TransportEffect under the GameManager object at the given x and z, with y fixed
	/// at 0.1. The local scale is reset to the prefab's because assigning parent keeps the world
	/// scale.
	/// </summary>
	public static Transform CreateWormHoleEffect(Vector3 iPosition)
	{
		Vector3	localScale = sWormHoleEffect.localScale;

		Transform	wormHoleEffect = (Transform)Instantiate( sWormHoleEffect );
		wormHoleEffect.parent = GameManager.GetInstance().transform;

		Vector3	position = iPosition;
		position.y = 0.1f;
		wormHoleEffect.localPosition = position;
		wormHoleEffect.localRotation = Quaternion.identity;
		wormHoleEffect.localScale = localScale;

		return wormHoleEffect;
	}
}
