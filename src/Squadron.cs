using FMOD.Studio;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A squadron is a group of unit on the map. It can move, fight, load/unload or heal.
/// </summary>
public class Squadron : FSM<Squadron>, IEnumerable<Squadron>, ISaveInfo<SquadronSave>, IGarrison
{
    #region Definitions
    // Delegates
    /// <summary>
    /// The delegates fired when the squadron has completed its movement/attack/... action
    /// </summary>
    /// <param name="_OnEndSquadron">The squadron that has just finished playing</param>
    public delegate void OnEndState(Squadron _OnEndSquadron);

    /// <summary>
    /// The different country of the squadrons, and thus the two game player
    /// </summary>
    public enum eCountry { FR, DE }

    /// <summary>
    /// Every different unit type in the game
    /// Also used in the building for the production
    /// </summary>
    public enum eType
    {
        #region Ground Units
        A7V,
        AntiAircraftMobile,
        AntiAircraftStatic,
        AntiTankWeapons,
        ArtilleryLight,
        ArtilleryMedium,
        ArtilleryHeavy,
        Cavalry,
        CharronArmoredCar,
        GermanArmoredCar,
        Infantry,
        InfantryElite,
        InfantryFlammenWerfer,
        MarkI,
        MarkIV,
        RenaultFT17,
        SaintChamond,
        Sappers,
        SupplyCar,
        ArmoredTrain,
        SupplyTrain,
        TrainMountedArtillery,
        #endregion
        #region Air Units
        AlbatrosDIII,
        DH2,
        DH4,
        FokkerDrI,
        FokkerDVII,
        FokkerEI,
        FokkerEIII,
        GothaGVB,
        HandleyPage,
        JunkersJ4,
        MauranneSaulnierN,
        NieuportXVII,
        SE5,
        SopwithCamel,
        SpadVII,
        SpadXIII,
        StaticBalloon,
        VoisinIII,
        ZeppelinRVI,
        #endregion
        #region Sea Units
        Battleship,
        Destroyer,
        PatrolBoat,
        TorpedoBoat,
        TransportShip,
        Submarine,
        #endregion
    }

    /// <summary>
    /// The different category of units, used in cases and for display purpose
    /// </summary>
    [Flags]
    public enum eMovementType { Ground = 1, Sea = 2, Air = 3 }

    /// <summary>
    /// The differents reasons that can end a squadron action
    /// </summary>
    public enum eActionDone { None, Move, Attack }

    /// <summary>
    /// The differents combat animations each squadron has
    /// </summary>
    public enum eAnimationType { Idle, Move, Dead, Fight, Repair, Dig, Fall }

    /// <summary>
    /// The complete skill information about one squadron, will be duplicated on each squadron type and not on each squad
    /// </summary>
    [System.Serializable]
    public class Skill
    {
        #region Serialized Fields
        /// <summary>
        /// Defense boost on a case
        /// </summary>
        public int Armor;

        /// <summary>
        /// Base maximum life
        /// </summary>
        public int Strength;

        /// <summary>
        /// How many action point it takes to purchase it
        /// </summary>
        public int Cost;

        /// <summary>
        /// The weight it has when being transported
        /// </summary>
        public int Weight;

        /// <summary>
        /// The maximum weight that it can take when being a transport
        /// </summary>
        public int MaxWeight;

        /// <summary>
        /// The maximum number of unit it can transport
        /// </summary>
        public int MaxUnitTransport;

        /// <summary>
        /// The minimum range at which it can attack a ground unit
        /// </summary>
        public int GroundMinRange;

        /// <summary>
        /// The maximum range at which it can attack a ground unit
        /// </summary>
        public int GroundMaxRange;

        /// <summary>
        /// The damage it does against ground unit
        /// </summary>
        public int GroundFirepower;

        /// <summary>
        /// The minimum range at which it can attack an air unit
        /// </summary>
        public int AirMinRange;

        /// <summary>
        /// The maximum range at which it can attack an air unit
        /// </summary>
        public int AirMaxRange;

        /// <summary>
        /// The damage it does against air unit
        /// </summary>
        public int AirFirepower;

        /// <summary>
        /// The minimum range at which it can attack a sea unit
        /// </summary>
        public int SeaMinRange;

        /// <summary>
        /// The maximum range at which it can attack a sea unit
        /// </summary>
        public int SeaMaxRange;

        /// <summary>
        /// The damage it does against sea unit
        /// </summary>
        public int SeaFirepower;

        /// <summary>
        /// Indicates if squadron can be a transport
        /// </summary>
        public bool TransportSquad;

        /// <summary>
        /// Indicates if squadron can be a healer (heal itself and other soldier next to it)
        /// </summary>
        public bool RepairSquad;
        
        /// <summary>
        /// Indicates if squadron can move or if it is static
        /// </summary>
        public bool IsStatic;

        /// <summary>
        /// Indicates if squadron is two cases long and must be placed in rotation
        /// </summary>
        public bool IsTwoCasesLong;

        /// <summary>
        /// An array indicating what other squadron(s) can be transported by this squadron if it is a transport
        /// </summary>
        public eType[] TransportPossible;

        /// <summary>
        /// The array indicating every case this squadron's can't access to
        /// </summary>
        public Case.eType[] NotAccessible;
        #endregion

        #region UnSerialized Fields

        // Those fields are not modified in the editor, and there value is set at runtime depending
        // on world and player skill evolution

        /// <summary>
        /// Number of movement points the squadron have for each turn
        /// </summary>
        public float MoveSpeed = 1.0f;

        /// <summary>
        /// Timer before the squadron start its attack animation. Should be less than 0.5f currently to let damage progressively happening while transition is occurring.
        /// </summary>
        public float StartAttack = 1.0f;

        /// <summary>
        /// Combat animation time
        /// </summary>
        public float AttackTime = 1.5f;

        /// <summary>
        /// Base number of action point at start of turn
        /// </summary>
        public int Actions = 1;

        /// <summary>
        /// How many action points it takes to combat
        /// </summary>
        public int AttackCost = 1;

        /// <summary>
        /// Cost increased for each additional attack up to max attack
        /// </summary>
        public int ExtraAttackCost = 1;

        /// <summary>
        /// Indicates if squadron can combat
        /// </summary>
        public bool CombatSquad = true;

        /// <summary>
        /// Indicates if squadron attack is possible after movement without limitation
        /// </summary>
        public bool CanMoveAndAttack = true;

        /// <summary>
        /// Indicates if squadron can rotate
        /// </summary>
        public bool CanRotate = true;
        #endregion
    }

    /// <summary>
    /// The game information about a given squadron
    /// </summary>
    [System.Serializable]
    public class Information
    {
        #region Serialized Fields
        /// <summary>
        /// The squadron's display name
        /// </summary>
        public string Name = "no name";

        /// <summary>
        /// What it is, and historical facts about it
        /// </summary>
        public string Description = "no description";

        /// <summary>
        /// The month it can be selected in the mainmenu
        /// </summary>
        public int AppearingMonth = 1;

        /// <summary>
        /// The year it can be selected in the mainmenu
        /// </summary>
        public int AppearingYear = 1914;

        /// <summary>
        /// The unit type
        /// </summary>
        public eType Type;

        /// <summary>
        /// It's allegiance
        /// </summary>
        public eCountry Country;

        /// <summary>
        /// Is it a ground/sea/air unit
        /// </summary>
        public eMovementType MovementType;

        /// <summary>
        /// The gain that the squadron will get every X xp
        /// </summary>
        [System.Serializable]
        public class LevelUpGain
        {
            /// <summary>
            /// How much the attack value will be boosted
            /// </summary>
            public int AttackBonus;

            /// <summary>
            /// How much the defense value will be boosted when it is defending
            /// </summary>
            public int DefenseBonus;

            /// <summary>
            /// Will the squadron be able to attack more times each turn
            /// </summary>
            public int ExtraAttack;

            /// <summary>
            /// How much default action point will the squadron have at the beginning of a turn
            /// </summary>
            public int ActionPoints;
        }

        /// <summary>
        /// An array that describe the level up gain. for one squadron, it should have 8 different objects, each unique
        /// </summary>
        public LevelUpGain[] LevelUpGains;
        #endregion
    }
    
    /// <summary>
    /// The different types of sounds of a squadron
    /// </summary>
    public enum eSoundType { Move, Shoot, Hit }

    /// <summary>
    /// The sound information an squadron has when performing a given action, move/shoot/hit/selection/...
    /// </summary>
    [System.Serializable]
    public class Sound
    {
        #region Serialized Fields
        /// <summary>
        /// The sound the squadron makes when it is selected
        /// </summary>
        public FMODAsset Selection;

        /// <summary>
        /// The sound the squadron makes when it is moving
        /// </summary>
        public FMODAsset Move;

        /// <summary>
        /// The sound the squadron makes when it attacks
        /// </summary>
        public FMODAsset Shoot;

        /// <summary>
        /// The sound the squadron makes when it attacked
        /// </summary>
        public FMODAsset Hit;

        /// <summary>
        /// The sound the squadron makes when it dies
        /// </summary>
        public FMODAsset Dead;
        #endregion

        #region Public Fields
        /// <summary>
        /// The Move event, if it needs to be stopped
        /// </summary>
        public EventInstance MoveEmitter { get; private set; }
        #endregion


        #region Public Methods
        /// <summary>
        /// Setup defaults values
        /// </summary>
        /// <param name="_Parent">The squadron that is the owner of the sound, to link the sound on him</param>
        public void Setup(Squadron _Parent)
        {
            // Setup the move event only, as it will have to be stopped sometimes
            if (Move != null)
            {
                // Only the move sound is kept as an instance so it can be stopped; the other
                // sounds are played as one-shots.
                MoveEmitter = FMOD_StudioSystem.instance.GetEvent(Move);

                if (MoveEmitter != null)
                { MoveEmitter.setVolume(SoundManager.Instance.SFXVolume); }
            }
        }
        #endregion
    }

    /// <summary>
    /// The skin information a player can have for any squadron
    /// </summary>
    [System.Serializable]
    public class Skin
    {
        #region Serialized Fields
        /// <summary>
        /// The gameObject that contains the skin model and animations
        /// </summary>
        public GameObject SkinPrefab;

        /// <summary>
        /// The month it can be selected in the mainmenu
        /// </summary>
        public int AppearingMonth = 1;

        /// <summary>
        /// The year it can be selected in the mainmenu
        /// </summary>
        public int AppearingYear = 1914;
        #endregion
    }

    /// <summary>
    /// An inner class containing the references to mesh and particles of this independent soldier
    /// Each squadron can have more than one reference to an independent soldier (like MG or Marker)
    /// </summary>
    public class SquadronParticleElement
    {
        /// <summary>
        /// Exclusive constructor called at base squadron object, setup only if this game object has a bone that should host sounds effects
        /// </summary>
        /// <param name="_BaseTransform">The transform of the base squadron object</param>
        /// <param name="_Parent">The squadron parent owning this</param>
        public SquadronParticleElement(Transform _BaseTransform, Squadron _Parent)
        {
            // By default, all pointers are null, to let the garbage collector works properly with unused array
            ObjectGO = null;
            ObjectAnimator = null;
            m_ParticlesAlly = null;
            m_ParticlesDeath = null;

            // Check if this one has a bone to host particles
            BoneTransform = _BaseTransform.Find(BONE_PS_ALLY);

            // If not found, look for a vehicle bone name
            if (BoneTransform == null)
            { BoneTransform = _BaseTransform.Find(BONE_PS_ALLY_VEHICLE); }

            if (BoneTransform != null)
            {
                // Save the game object
                ObjectGO = _BaseTransform.gameObject;

                // Link the attack animation script
                SquadronAttackComp = ObjectGO.GetComponent<SquadronAttackComponent>();

                // Link the animator
                ObjectAnimator = ObjectGO.GetComponent<Animator>();

                // Check if it exists
                if (SquadronAttackComp == null)
                {
                    // A disabled placeholder is added so that SquadronAttackComp is never null
                    // once a bone has been found.
                    SquadronAttackComp = ObjectGO.AddComponent<SquadronAttackComponent>();
                    SquadronAttackComp.enabled = false;
                }

                _Parent.FindParticleSystems(_BaseTransform, PARTICLE_SYSTEM_ALLY, ref m_ParticlesAlly);
                _Parent.FindParticleSystems(_BaseTransform, PARTICLE_SYSTEM_DEATH, ref m_ParticlesDeath);
            }
        }

        /// <summary>
        /// The game object itself
        /// </summary>
        public GameObject ObjectGO { get; private set; }

        /// <summary>
        /// The attack script associated to this unit
        /// </summary>
        public SquadronAttackComponent SquadronAttackComp { get; private set; }

        /// <summary>
        /// The animator component of this unit
        /// </summary>
        public Animator ObjectAnimator { get; private set; }

        /// <summary>
        /// The specific bone for PS of this unit
        /// </summary>
        public Transform BoneTransform { get; private set; }
        public ParticleSystem[] ParticlesAlly { get { return m_ParticlesAlly; } }
        public ParticleSystem[] ParticlesDeath { get { return m_ParticlesDeath; } }

        /// <summary>
        /// Indicates if this object is relevant for the squadron or not
        /// </summary>
        public bool IsSetup { get { return BoneTransform != null && m_ParticlesAlly != null; } }

        /// <summary>
        /// A member counts as dead once it is deactivated or has a death component attached.
        /// </summary>
        public bool IsDead { get { return ObjectGO.activeInHierarchy == false || ObjectGO.GetComponent<SquadronDeathComponent>() != null; } }

        public void Reset()
        {
            ObjectGO.SetActive(true);
            Vector3 newPosition = ObjectGO.transform.localPosition;
            // Puts the member back at its squadron's level, undoing any height offset left by its
            // death animation.
            newPosition.y = 0;
            ObjectGO.transform.localPosition = newPosition;

            if (ObjectAnimator != null)
            { ObjectAnimator.SetInteger("State", (int)eAnimationType.Idle); }

            SquadronDeathComponent DeathComponent = ObjectGO.GetComponent<SquadronDeathComponent>();
            // The death component is removed so IsDead becomes false again.
            if (DeathComponent != null)
            { Destroy(DeathComponent); }
        }

        // Private Fields
        private ParticleSystem[] m_ParticlesAlly;
        private ParticleSystem[] m_ParticlesDeath;
    }
    #endregion

    #region Constants
    public const string PARTICLE_SYSTEM_ALLY = "PS_Ally";
    public const string BONE_PS_ALLY = "inf_rig_BONES/inf_rig_J_Root/inf_rig_J_Weapons";
    public const string BONE_PS_ALLY_VEHICLE = "inf_rig_J_Weapons";
    public const string PARTICLE_SYSTEM_DEATH = "PS_Death";
    public const string PARTICLE_SYSTEM_OPPONENT = "PS_Opponent";
    public const string PARTICLE_SYSTEM_AIR_OPPONENT = "PS_OpponentAir";


    // How many strength point should the squadron lose to die instantly
    public const int SQUADRON_DESTRUCTION = 15;

    // Minimum level to get the multiple attack bonus
    public const int MIN_LEVEL_MULTIPLE_ATTACKS = 5;

    // How long does an attack last
    public const float ATTACK_DURATION = 3.5f;
    // Coefficient between 1+RAND & 1-RAND to refine the number of particle to spawn in relation to the attack bonus
    public const float ATTACK_SHOT_RANDOM = 1.2f;

    //How many xp point should the squadron have to reach next level
    public const int XP_PER_LEVEL = 10;

    //How many xp point will the squadron get every fight
    public const int XP_PER_FIGHT = 4;

    //How many xp point will the squadron get when he wins a fight
    public const int XP_PER_FIGHT_WON = 4;

    // How many extra attack point the squadron will have on it when attacking
    public const int RANDOM_BONUS = 20;

    // Attack penalty depending on distance
    public const int DISTANCE_PENALTY = 5;

    // How many extra attack given by a hostile squadron
    public const int SURROUNDING_ALLIES_BONUS = 5;

    // How many extra attack given when attacking from behind
    public const int REAR_ATTACK_BONUS = 15;
    #endregion

    #region Public Fields
    /// <summary>
    /// The informations/skills/sounds of a squadron
    /// </summary>
    public Skill Skills;
    public Information Informations;
    public Sound Sounds;
    public Skin NextSkin;

    /// <summary>
    /// The case this squadron is linked to, used for position, defense boost, and other small things
    /// </summary>
    public Case LinkedCase { get; private set; }

    /// <summary>
    /// The second Case this squadron could be linked to, only usefull (non null) for squadron that are two cases long
    /// </summary>
    public Case SecondaryLinkedCase { get; private set; }
    
    /// <summary>
    /// Indicate if this squad is linked to a specific Case
    /// </summary>
    /// <param name="_ToTest">The case to test if this squadron is linked to</param>
    /// <returns>True if this squadron is linked to the case passed as argument</returns>
    public bool IsLinkedToCase(Case _ToTest)
    {
        return LinkedCase == _ToTest || SecondaryLinkedCase == _ToTest;
    }

    /// <summary>
    /// How many action point does the squadron have left this turn
    /// </summary>
    public int CurrentActionPoints { get; private set; }

    /// <summary>
    /// The total amount of action point the squadron has this turn (maximum value that CurrentActionpoints could have at start of a turn)
    /// </summary>
    public int TotalActionPoints { get { return Skills.Actions + m_ExtraActionPoints; } }

    /// <summary>
    /// How much strength point does the squadron currently have
    /// </summary>
    public int CurrentStrength { get; private set; }

    /// <summary>
    /// Indicates if squadron's health is above 0
    /// </summary>
    public bool IsAlive { get { return CurrentStrength > 0; } }

    /// <summary>
    /// Indicates if squadron's health is below it's Strength value
    /// </summary>
    public bool IsHurt { get { return CurrentStrength != Skills.Strength; } }

    /// <summary>
    /// Indicates if the squadron is active & on a case
    /// </summary>
    public bool IsSelectable { get { return IsAlive && LinkedCase != null; } }

    /// <summary>
    /// How much attack value does the squadron have
    /// </summary>
    public int CurrentAttackBonus { get; private set; }

    /// <summary>
    /// How much defense value does the squadron have currently
    /// </summary>
    public int CurrentDefenseBonus { get; private set; }

    /// <summary>
    /// How many level does the squadron have
    /// </summary>
    public int Level { get; private set; }

    /// <summary>
    /// The amount of xp the squadron has currently this level (reset to 0 every time Level is incremented)
    /// </summary>
    public int XP { get; private set; }

    /// <summary>
    /// What is the status of the squadron's part and back squad
    /// </summary>
    public SquadronParticleElement[] SquadronElements { get; private set; }

    /// <summary>
    /// The particle elements played when squadron is attacked
    /// </summary>
    public ParticleSystem[] ParticlesOpponent { get { return m_ParticlesOpponent; } }
    public ParticleSystem[] ParticlesAirOpponent { get { return m_ParticlesAirOpponent; } }

    /// <summary>
    /// Indicates if this unit cannot perform any more actions this turn
    /// </summary>
    public bool IsLocked { get; private set; }

    /// <summary>
    /// The garrison this squadron have just exited, to make sure it won't select it when being able to go somewhere
    /// </summary>
    public IGarrison GarrisonLeft { get; private set; }

    /// <summary>
    /// Did this squadron have performed the attack or move last
    /// </summary>
    public eActionDone LastActionDone { get; private set; }

    /// <summary>
    /// How much does it cost in action point to attack in it's current attack state
    /// Modified at each attack
    /// </summary>
    public int CurrentAttackCost { get; private set; }

    /// <summary>
    /// The amount of attack number this squadron has already done
    /// </summary>
    public int NumAttacksDone { get; private set; }

    /// <summary>
    /// A delegate called when squadron ends up its movement action
    /// Should be set at 0 after being called once
    /// </summary>
    public event OnEndState OnEndMoveEvent;

    /// <summary>
    /// A delegate called when squadron ends up its attack action
    /// Should be set at 0 after being called once
    /// </summary>
    public event OnEndState OnEndAttackEvent;
    #endregion

    #region Private Fields
    /// <summary>
    /// The Element composed of all soldiers & the vehicle attacking particles
    /// </summary>
    private ParticleSystem[] m_ParticlesOpponent;
    private ParticleSystem[] m_ParticlesAirOpponent;

    /// <summary>
    /// The class responsible for calculating paths on the board
    /// </summary>
    private SquadronPathfinding m_Pathfinding;

    /// <summary>
    /// How many extra action point the squadron has by XPstate
    /// </summary>
    private int m_ExtraActionPoints;

    /// <summary>
    /// How many max attack this turn by XPstate
    /// </summary>
    private int m_MaxAttacks = 1;

    /// <summary>
    /// All the squadron that are on this unit, if it is a transport
    /// </summary>
    private List<Squadron> m_InsideSquadrons = new List<Squadron>();
    #endregion

    #region Public Methods
    /// <summary>
    /// Allow to loop every squadron inside the transport using a foreach instruction
    /// </summary>
    /// <returns>The IEnumerator to loop every squadron in the transport</returns>
    public IEnumerator<Squadron> GetEnumerator()
    {
        return m_InsideSquadrons.GetEnumerator();
    }

    /// <summary>
    /// Necessary for foreach instruction
    /// </summary>
    /// <returns>The IEnumerator to loop every squadron in the transport</returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Place the squadron gameObject on a case and find every particle system directly bonded to it, & set it in the current state
    /// </summary>
    void Awake()
    {
        // Setup default values
        Reset();

        // Find every particle system
        SetupParticles();

        // Setup the pathfinding
        m_Pathfinding = new SquadronPathfinding();
        m_Pathfinding.Setup(this);

        LinkedCase = null;
        SecondaryLinkedCase = null;
        GarrisonLeft = null;

        // Reset runs before the pathfinding and state setup; case linking waits until Start, when
        // the map exists.
        ChangeState<SquadronStateBasic>();
    }

    /// <summary>
    /// Setup the sound events and start to link the current case to something (it is now possible since other objects have already been initialized)
    /// </summary>
    void Start()
    {
        Sounds.Setup(this);
        FindLinkedCase();
    }

    /// <summary>
    /// Release the move sound event
    /// </summary>
    void OnDestroy()
    {
        if (Sounds.MoveEmitter != null)
        { Sounds.MoveEmitter.release(); }
    }
    #endregion

    #region Copy
    /// <summary>
    /// Copy every relevant value from the squadron in parameter into this squadron
    /// </summary>
    /// <param name="_Other">The squadron to copy the values from</param>
    public void CopyFrom(Squadron _Other)
    {
        Level = _Other.Level;
        XP = _Other.XP;
        CurrentStrength = _Other.CurrentStrength;
        CurrentAttackBonus = _Other.CurrentAttackBonus;
        CurrentDefenseBonus = _Other.CurrentDefenseBonus;
        m_ExtraActionPoints = _Other.m_ExtraActionPoints;
        m_MaxAttacks = _Other.m_MaxAttacks;
        CurrentActionPoints = _Other.CurrentActionPoints;
        NumAttacksDone = _Other.NumAttacksDone;
        CurrentAttackCost = _Other.CurrentAttackCost;
        LastActionDone = _Other.LastActionDone;
    }
    #endregion

    #region Save
    /// <summary>
    /// Fill the squadron based on the corresponding XML structure provided from a saved file
    /// </summary>
    /// <param name="_SquadronSave">The squadron XML save structure loaded from a saved file</param>
    public void Load(SquadronSave _SquadronSave)
    {
        // Save static information that won't change over time
        Informations.Country = _SquadronSave.Country;

        // Save situation information that will change over time
        transform.position = _SquadronSave.Position;
        transform.rotation = _SquadronSave.Rotation;
        // Strength is restored before AddXP, and AddXP never touches strength, so the saved value
        // is kept.
        CurrentStrength = _SquadronSave.Strength;

        // Sum XP & Levels
        XP = 0;
        Level = 0;
        // Rebuild level and bonuses by replaying the saved total XP through AddXP, so every
        // LevelUpGain is reapplied. Example: saved Level 2 and XP 3 gives AddXP(3 + 2 * 10 = 23),
        // which grants gains [0] and [1] and leaves XP at 3.
        AddXP(_SquadronSave.XP + _SquadronSave.Level * XP_PER_LEVEL);

        // Retrieve actions informations
        CurrentActionPoints = _SquadronSave.CurrentActionPoints;
        LastActionDone = _SquadronSave.LastActionDone;
        NumAttacksDone = _SquadronSave.NumAttacksDone;
        // CurrentAttackCost is not saved; it is rebuilt from the number of attacks already made.
        // Example: AttackCost 1, ExtraAttackCost 1, NumAttacksDone 2 gives a cost of 3.
        CurrentAttackCost = Skills.AttackCost;
        for (int i = 0; i < NumAttacksDone; i++)
        { CurrentAttackCost += Skills.ExtraAttackCost; }

        // Then link this unit to it's country
        m_InsideSquadrons.Clear();
        SquadronsManager.Instance.AddSquadron(this);

        // Then link or unlink the case depending on the squadron status; a unit saved with no case
        // (garrisoned or carried) keeps the all-zero rotation and is linked to none
        UnlinkCase();
        if (IsAlive)
        {
            if (!_SquadronSave.Rotation.Equals(new Quaternion()))
            { FindLinkedCase(); }
        }
        else
        { gameObject.SetActive(false); }
    }
    #endregion

    #region Reset/Clear & Properties
    public void Reset()
    {
        Level = 0;
        XP = 0;
        CurrentStrength = Skills.Strength;
        CurrentAttackBonus = 0;
        CurrentDefenseBonus = 0;
        GarrisonLeft = null;
        m_ExtraActionPoints = 0;
        m_MaxAttacks = 1;
        ResetActionPoints();
    }

    public void ResetActionPoints()
    {
        UnlockSquadron();
        // TotalActionPoints includes level-up extras, so the turn refill accounts for levels.
        CurrentActionPoints = TotalActionPoints;
        NumAttacksDone = 0;
        CurrentAttackCost = Skills.AttackCost;
        LastActionDone = eActionDone.None;
    }

    public void ClearActionPoints()
    {
        CurrentActionPoints = 0;
    }
    #endregion

    #region Garrison
    /// <summary>
    /// Garrison the squadron contained in this unit inside a given building
    /// </summary>
    /// <param name="_ToGarrison">Where to garrison the squadrons</param>
    /// <returns>True if every squadron could be transferred</returns>
    public bool GarrisonTransported(Building _ToGarrison)
    {
        // Garrison every unit we can
        while (m_InsideSquadrons.Count > 0 && _ToGarrison.GarrisonUnit(m_InsideSquadrons[0]))
        { m_InsideSquadrons.RemoveAt(0); }

        // Return true if every squad has been put in garrison
        return m_InsideSquadrons.Count == 0;
    }

    /// <summary>
    /// Inside this squadron has to go in a building with enough room
    /// It could be a transport to ungarrison, or a building with room enough to garrison
    /// </summary>
    public bool Garrison(Building _Container)
    {
        // Check if we can garrison this unit
        if (GarrisonTransported(_Container) && _Container.CanGarrisonUnit(this))
        {
            // Remove remaining action points
            if (CurrentActionPoints < TotalActionPoints)
            { ClearActionPoints(); }

            // Unlink from the case
            UnlinkCase();

            // Disable gameobject
            gameObject.SetActive(false);

            // Stop the death sound if it's still playing
            if (SquadronElements != null)
            {
                foreach (SquadronParticleElement Element in SquadronElements)
                {
                    if (Element.ObjectGO != null)
                    {
                        SquadronDeathComponent DeathComp = Element.ObjectGO.GetComponent<SquadronDeathComponent>();
                        if (DeathComp != null)
                        { DeathComp.End(); }
                    }
                }
            }

            return true;
        }
        return false;
    }

    #endregion

    #region Internal methods
    // Adjust the xp for this squadron with the additional bonus it won with that
    private void AddXP(int _XP)
    {
        XP += _XP;

        // The loop handles gains larger than one level. Example: XP 8 plus 14 gives 22, which
        // makes two level-ups and leaves 2.
        while (XP >= XP_PER_LEVEL)
        {
            XP -= XP_PER_LEVEL;
            // Once Level goes past the LevelUpGains array, levels still increase but no further
            // bonuses are granted, so indexing stays in range.
            if (Level < Informations.LevelUpGains.Length)
            {
                CurrentAttackBonus += Informations.LevelUpGains[Level].AttackBonus;
                CurrentDefenseBonus += Informations.LevelUpGains[Level].DefenseBonus;
                m_MaxAttacks += Informations.LevelUpGains[Level].ExtraAttack;
                m_ExtraActionPoints += Informations.LevelUpGains[Level].ActionPoints;
                // Current points are raised along with the maximum so the new action point is
                // usable in the same turn.
                CurrentActionPoints += Informations.LevelUpGains[Level].ActionPoints;
            }
            ++Level;
        }
    }

    // Find every particle system to use when fighting or healing
    public void FindParticleSystems(Transform _BaseTransform, string _ParentToFind, ref ParticleSystem[] _PSArray)
    {
        Transform ParentPSTransform = _BaseTransform.Find(_ParentToFind);
        if (ParentPSTransform != null)
        {
            _PSArray = new ParticleSystem[ParentPSTransform.childCount];
            for (int i = 0; i < ParentPSTransform.childCount; ++i)
            {
                Transform ChildTransform = ParentPSTransform.GetChild(i);
                // Each placeholder child is replaced by a prefab with the same name loaded from
                // Resources; the placeholder is then destroyed.
                _PSArray[i] = (Instantiate(Resources.Load<GameObject>("Prefabs/Particles/Common/" + ChildTransform.name), ChildTransform.position, ChildTransform.rotation) as GameObject).GetComponent<ParticleSystem>();
                Destroy(ChildTransform.gameObject);
            }

            // Reparenting happens after the loop, so new children are never added while the
            // original children are being indexed.
            for (int i = 0; i < _PSArray.Length; ++i)
            { _PSArray[i].transform.parent = ParentPSTransform; }
        }
    }

    private void SetupParticles()
    {
        // Initialize Opponent PS sets
        FindParticleSystems(transform, PARTICLE_SYSTEM_OPPONENT, ref m_ParticlesOpponent);

        // Initialize Air Opponent if needs be
        FindParticleSystems(transform, PARTICLE_SYSTEM_AIR_OPPONENT, ref m_ParticlesAirOpponent);

        // Check if this squadron is composed by only one children
        SquadronParticleElement SquadronGOBase = new SquadronParticleElement(transform, this);

        if (SquadronGOBase.IsSetup)
        {
            SquadronElements = new SquadronParticleElement[1];
            SquadronElements[0] = SquadronGOBase;
        }
        else
        {
            // Find how many children this has, in fact find how many children has the right prefix
            int NumChild = 0;
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform CurrentChild = transform.GetChild(i);
                if (CurrentChild.Find(BONE_PS_ALLY) != null || CurrentChild.Find(BONE_PS_ALLY_VEHICLE) != null)
                { NumChild++; }
            }
            // Allocate the array & fill it
            if (NumChild > 0)
            {
                SquadronElements = new SquadronParticleElement[NumChild];
                // nb only advances on valid children, so children without the bone are overwritten
                // by the next one.
                for (int i = 0, nb = 0; (i < transform.childCount && nb < SquadronElements.Length); ++i)
                {
                    SquadronElements[nb] = new SquadronParticleElement(transform.GetChild(i), this);
                    if (SquadronElements[nb].IsSetup)
                        nb++;
                }
            }
            // Else, it is null
            else
            { SquadronElements = null; }
        }
    }
    #endregion

    #region Case methods
    /// <summary>
    /// Try to find the case on which we start
    /// </summary>
    public void FindLinkedCase()
    {
        if (LinkedCase == null)
        {
            RaycastHit hit;
            // The ray starts 1 unit up and reaches 2 units down, so it only finds a case within 1
            // unit of the squadron's height.
            if (Physics.Raycast(transform.position + new Vector3(0, 1, 0), Vector3.down, out hit, 2.0f, Map.s_MapLayerMask))
            {
                Case CurrentCase = hit.transform.gameObject.GetComponent<Case>();
                if (CurrentCase)
                {
                    LinkCase(CurrentCase, true, true);
                }
                else
                {
                    LinkedCase = null;
                }
            }
        }
    }
    /// <summary>
    /// Link a particular case
    /// </summary>
    /// <param name="_Case">the Case to link this squadron to</param>
    /// <param name="_UpdatePosition">Indicate if we want to update the squadron's local position depending on the case</param>
    /// <param name="_FullLink">Indicated if we want to really link the case, or only the squadron</param>
    public void LinkCase(Case _Case, bool _UpdatePosition, bool _FullLink)
    {
        UnlinkCase();
        LinkedCase = _Case;
        if (_FullLink)
        {
            LinkedCase.LinkSquadron(this);
            // Converts the Y angle into a side index 0..5, assuming sides sit at 30 + 60*k
            // degrees. Example: 150 degrees gives (150 - 30) / 60 = 2.
            LinkSecondaryCase(Mathf.RoundToInt(transform.localEulerAngles.y - 30f) / 60);
        }

        // Update the squadron's y depending on the case's height, and keep the correct world y position
        if (_UpdatePosition)
        {
            Vector3 Position = LinkedCase.transform.position;
            Position.y += LinkedCase.YModifier;
            transform.position = Position;
        }
    }

    /// <summary>
    /// Link the secondary case in the direction opposed to the one of the first one
    /// </summary>
    /// <param name="_Rotation">the rotation of the squadron angle between 0 and 5 in half hexagon vertical part</param>
    public void LinkSecondaryCase(int _Rotation)
    {
        UnlinkSecondaryCase();

        // Only do something if this squadron is two cases long
        if (Skills.IsTwoCasesLong && _Rotation != -1)
        {
            // Compute Rotation reversed on itself
            int OpposedRotation = HexagonHelper.GetOppositeSide(HexagonHelper.GetRotationToSideOrReverse(_Rotation));

            // Retrieve the case needed
            SecondaryLinkedCase = LinkedCase.SurroundingCases[OpposedRotation];

            // Check if this second case is still empty
            if (SecondaryLinkedCase != null && SecondaryLinkedCase.LinkedSquadron == null)
            { SecondaryLinkedCase.LinkSquadron(this); }
            else
            { Debug.LogWarning("Error trying to find secondary case of " + this); }
        }
    }

    /// <summary>
    /// Unlink the current case from the squadron
    /// </summary>
    public void UnlinkCase()
    {
        // Clear the case's back-reference only if it still points to this squadron, so a case
        // already taken by another unit is left untouched.
        if (LinkedCase && LinkedCase.LinkedSquadron == this)
        { LinkedCase.UnlinkSquadron(); }

        LinkedCase = null;
        UnlinkSecondaryCase();
    }

    /// <summary>
    /// Unlink the current secondary case from the squadron
    /// </summary>
    public void UnlinkSecondaryCase()
    {
        if (SecondaryLinkedCase && SecondaryLinkedCase.LinkedSquadron == this)
        { SecondaryLinkedCase.UnlinkSquadron(); }

        SecondaryLinkedCase = null;
    }
    #endregion

    #region Transport stuff
    /// <summary>
    /// Indicate the amount of weight the squadron in the squad is actually transporting
    /// </summary>
    /// <returns>An integer bigger than 0 about the weigth</returns>
    public int TransportedWeight()
    {
        if (Skills.TransportSquad == false)
        { return 0; }

        int inWeight = 0;
        foreach (Squadron Transported in m_InsideSquadrons)
        { inWeight += Transported.Skills.Weight; }
        return inWeight;
    }

    /// <summary>
    /// Indicate the amount of weight the squadron can transport
    /// </summary>
    /// <returns>An integer bigger than 0 about the weigth</returns>
    public int RemainingTransportWeight()
    {
        if (Skills.TransportSquad)
        { return Skills.MaxWeight - TransportedWeight(); }
        return 0;
    }
    #endregion

    #region IGarrison implementation

    /// <summary>
    /// Check if a squadron is full
    /// (overflow also take into account how many squadrons there is inside)
    /// </summary>
    public bool IsFull { get { return (RemainingTransportWeight() <= 0 || NumGarrisonedUnits() >= Skills.MaxUnitTransport); } }

    /// <summary>
    /// Give the number of units garrisoned inside the building
    /// </summary>
    /// <returns></returns>
    public int NumGarrisonedUnits()
    {
        return m_InsideSquadrons.Count;
    }

    /// <summary>
    /// Indicates if a squadron can heal
    /// As it is not the case, this one will always return false
    /// </summary>
    /// <returns>False</returns>
    public bool CanHeal()
    {
        return false;
    }

    /// <summary>
    /// Indicates if a squadron can produce
    /// As it is not the case, this one will always return false
    /// </summary>
    /// <returns>False</returns>
    public bool CanProduce()
    {
        return false;
    }

    /// <summary>
    /// Indicates if this squadron can garrison a specific squadron in its transport inventory
    /// </summary>
    /// <param name="_Unit">The unit to test</param>
    /// <returns>True if it is possible for this squadron to transport this particular squadron</returns>
    public bool CanGarrisonUnit(Squadron _Unit)
    {
        int inWeight = 0;
        if (Skills.TransportSquad)
        {
            foreach (Squadron Transported in m_InsideSquadrons)
            { inWeight += Transported.Skills.Weight; }
        }
        // The weight is recomputed here instead of calling RemainingTransportWeight. Every
        // condition must hold, including the type being listed in TransportPossible; a squadron
        // already inside is rejected.
        return Skills.TransportSquad && !m_InsideSquadrons.Contains(_Unit) && !IsFull && Skills.MaxWeight - inWeight >= _Unit.Skills.Weight && Array.Exists(Skills.TransportPossible, (eType SquadType) => SquadType.Equals(_Unit.Informations.Type));
    }

    /// <summary>
    /// Garrison the unit in parameter inside this building
    /// </summary>
    /// <param name="_Unit">Unit to garrison</param>
    /// <returns>True=garrison performed,false=nothing done</returns>
    public bool GarrisonUnit(Squadron _Unit)
    {
        if (CanGarrisonUnit(_Unit))
        {
            // Remove any actions that could have been done
            if (_Unit.CurrentActionPoints < _Unit.TotalActionPoints)
            { _Unit.ClearActionPoints(); }

            m_InsideSquadrons.Add(_Unit);

            // Remove the unit from the map
            _Unit.UnlinkCase();
            _Unit.gameObject.SetActive(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Exit the required unit, if he is garrisoned inside this squadron
    /// </summary>
    /// <param name="_Unit">the unit that is needed to ungarrison</param>
    /// <param name="_IsAI">Is it an AI that has asked to exit this unit</param>
    public bool ExitUnit(Squadron _Unit, bool _IsAI)
    {
        // Exiting needs at least one action point, which prevents a second move in the same turn.
        if (m_InsideSquadrons.Contains(_Unit) && _Unit.CurrentActionPoints > 0)
        {
            m_InsideSquadrons.Remove(_Unit);
            _Unit.LeaveGarrison(this);

            // Place it on the car case
            _Unit.LinkCase(LinkedCase, true, false);

            // If an ally gets selected, try to display the garrison it is in (only if it isn't to be exited) and try to move to cursor position
            if (_IsAI == false)
            {
                // This will display the possible moves this squadron can do (and only him, as the move range is set to less before being unselected)
                CursorSelection.Instance.SelectCase<CursorStateMove>(LinkedCase, _Unit);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Ask the building to produce a squadron, not implemented here
    /// </summary>
    /// <param name="_type">Which unit should be created</param>
    /// <returns>True=success,false=failure</returns>
    public bool ProduceUnit(eType _type)
    {
        return false;
    }
    #endregion

    /// <summary>
    /// Getter for the squadron's country
    /// </summary>
    /// <returns>The country</returns>
    public eCountry GetCountry()
    {
        return Informations.Country;
    }

    /// <summary>
    /// Indicates to the different game object of the current squadron what state animation to play
    /// </summary>
    /// <param name="_NewState">The state they need to continue</param>
    public void ChangeAnimationState(eAnimationType _NewState)
    {
        // If this unit is dead, change the parameter to play the death animation
        if (IsAlive == false)
        { _NewState = eAnimationType.Dead; }

        // Iterate each different game object of this squadron and change it's state
        if (SquadronElements != null)
        {
            foreach (SquadronParticleElement Element in SquadronElements)
            {
                if (Element.ObjectAnimator != null && Element.IsDead == false)
                { Element.ObjectAnimator.SetInteger("State", (int)_NewState); }
            }
        }
    }

    /// <summary>
    /// The squadron calls every object on the map to unselect
    /// </summary>
    public void Select()
    {
        // Play a sound
        SoundManager.Instance.PlayOneShotSFX(Sounds.Selection, transform.position);

        // Display the necessary cases to it
        if (LinkedCase != null)
        { LinkedCase.Select(Informations.Country, true); }
    }

    #region Methods to get things that need to be

    /// <summary>
    /// To find the maximum range this squadron as
    /// </summary>
    /// <returns>The maximum range</returns>
    public int GetMaxRange()
    {
        int ReturnValue = Skills.GroundMaxRange;
        if (Skills.SeaMaxRange > ReturnValue)
            ReturnValue = Skills.SeaMaxRange;
        if (Skills.AirMaxRange > ReturnValue)
            ReturnValue = Skills.AirMaxRange;

        return ReturnValue;
    }

    /// <summary>
    /// Get the value of the attack bonus of this squadron for a particular category (ground, air or sea)
    /// </summary>
    /// <param name="_MovementType">The enemy type to check the attack bonus for attacking it</param>
    /// <returns>What is the final attack value</returns>
    public int GetBaseAttackValue(eMovementType _MovementType)
    {
        // Compute strength percentage
        float fStrengthRatio = ((float)CurrentStrength / Skills.Strength);

        // Compute attack bonus (this already integrates player upgrades)
        int AttackValue = CurrentAttackBonus;

        // Add attack depending on defender's type
        if (_MovementType == eMovementType.Air)
            AttackValue += Skills.AirFirepower;
        else if (_MovementType == eMovementType.Ground)
            AttackValue += Skills.GroundFirepower;
        else if (_MovementType == eMovementType.Sea)
            AttackValue += Skills.SeaFirepower;

        // Firepower and level bonus scale down with remaining strength, but the terrain modifier
        // added next is not scaled. Example: bonus 2, firepower 10, strength 6 of 10 gives
        // (int)(12 * 0.6) = 7.
        AttackValue = (int)(AttackValue * fStrengthRatio);

        // Add attack depending on attacker's case IF IT IS a ground unit
        if (Informations.MovementType == eMovementType.Ground && LinkedCase != null)
        { AttackValue += LinkedCase.GroundAttackModifier; }

        // Return attack value alongside any modifier
        return AttackValue;
    }

    /// <summary>
    /// Get the value of the defense bonus of this squadron
    /// </summary>
    /// <returns>What is the final defense value</returns>
    public int GetBaseDefenseValue()
    {
        // Compute defense bonus (this already integrates player upgrades)
        int DefenseValue = Skills.Armor + CurrentDefenseBonus;

        // Add defense depending on attacker's case IF IT IS a ground unit
        if (Informations.MovementType == eMovementType.Ground && LinkedCase != null)
        { DefenseValue += LinkedCase.GroundDefenseModifier; }

        // Return attack value alongside any modifier
        return DefenseValue;
    }
    #endregion

    #region Attack

    /// <summary>
    /// Check if this squadron can attack, depending on it's remaining attack number this turn
    /// </summary>
    /// <returns>True if squadron can attack</returns>
    public bool CanAttack()
    {
        // A repair squad can also "attack", because healing and digging use this same check.
        return (
            (Skills.CombatSquad || Skills.RepairSquad)
            && (LastActionDone != eActionDone.Move || Skills.CanMoveAndAttack)
            && CurrentAttackCost <= CurrentActionPoints
            && NumAttacksDone < m_MaxAttacks
            );
    }

    /// <summary>
    /// Check if this squadron can attack the one in parameter
    /// </summary>
    /// <param name="_Squadron">Allied squadron to test if CanAttack returns true</param>
    /// <returns>True if a setup is needed</returns>
    public bool CanAttack(Squadron _Squadron)
    {
        return (CanAttack()
            && _Squadron != null
            && Skills.CombatSquad
            && _Squadron.IsSelectable 
            && Informations.Country != _Squadron.Informations.Country
            && 
            ((_Squadron.Informations.MovementType == eMovementType.Air && Skills.AirMaxRange > 0)
            || (_Squadron.Informations.MovementType == eMovementType.Ground && Skills.GroundMaxRange > 0)
            || (_Squadron.Informations.MovementType == eMovementType.Sea && Skills.SeaMaxRange > 0)));
    }

    /// <summary>
    /// Check if this squadron can attack the one in parameter
    /// </summary>
    /// <param name="_Building">Enemy building to test if CanAttack returns true</param>
    /// <returns>True if a building can be attacked by this squadron </returns>
    public bool CanAttack(Building _Building)
    {
        return (CanAttack()
            && _Building != null
            && ((Skills.CombatSquad && _Building.InstInformations.IsOwned && _Building.IsAlive && Informations.Country != _Building.InstInformations.Owner)
            || (Skills.RepairSquad && _Building.IsHurt && Informations.Country == _Building.InstInformations.Owner)));
    }

    /// <summary>
    /// Check if this squadron can attack the case in parameter
    /// </summary>
    /// <param name="_Case">A case to test if CanAttack returns true</param>
    /// <returns>True if a case can be attacked by this squadron (dig or fill atm) </returns>
    public bool CanAttack(Case _Case)
    {
        return (CanAttack()
            && _Case != null
            && _Case.LinkedSquadron == null
            && (Skills.RepairSquad && TrenchHelper.CanDigOrFill(_Case)));
    }

    /// <summary>
    /// Attack the gameobject in parameter
    /// </summary>
    /// <param name="_ToAttack">The gameobject that has to be fought</param>
    /// <param name="_EndAttackDelegate">A delegate that indicates to the caller that it can continue</param>
    /// <returns>True if attack has been sucessfully done, false otherwise</returns>
    public bool Attack(GameObject _ToAttack, OnEndState _EndAttackDelegate)
    {
        // Manage Squadron/Case/Building call at the same time
        Squadron SquadronToAttack = _ToAttack.GetComponent<Squadron>();
        Building BuildingToAttack = _ToAttack.GetComponent<Building>();
        Case CaseToAttack = _ToAttack.GetComponent<Case>();

        // Check if that can be done
        if (CanAttack(SquadronToAttack) || CanAttack(BuildingToAttack) || CanAttack(CaseToAttack))
        {
            SoundManager.Instance.StartFight();

            // Make the camera look at the middle between this squadron & the target
            GameManager.Instance.CameraCtrl.SmoothSnapTo(transform.position + (_ToAttack.transform.position - transform.position) * 0.5f);

            LastActionDone = eActionDone.Attack;
            // Handlers are added with +=, and EndAttack invokes and then clears them, so each
            // delegate fires only once per attack.
            OnEndAttackEvent += _EndAttackDelegate;

            // Attack Squadron
            if (Skills.CombatSquad)
            {
                // This will always set the attacking squadron state (the one which asked to attack)
                int OpponentAttack = 0;
                int MyAttack = 0;
                int OpponentDefense = 0;
                int MyDefense = 0;
                if (SquadronToAttack != null)
                { SquadronToAttack.ChangeState<SquadronStateAttack>().SetupAttack(gameObject, out OpponentAttack, out MyDefense); }
                // Only after both SetupAttack calls are the attacks and defenses known, so the
                // SetupDefense calls must come after both of them.
                ChangeState<SquadronStateAttack>().SetupAttack(_ToAttack, out MyAttack, out OpponentDefense);
                if (SquadronToAttack != null)
                {
                    SquadronToAttack.GetCurrentState<SquadronStateAttack>().SetupDefense(MyAttack, OpponentDefense);
                }
                if (BuildingToAttack != null)
                {
                    BuildingToAttack.SetupDefense(MyAttack, OpponentDefense);
                }
                GetCurrentState<SquadronStateAttack>().SetupDefense(OpponentAttack, MyDefense);
            }

            // Attack Trench / Heal allied unit
            else if (Skills.RepairSquad)
            {
                if (BuildingToAttack)
                {
                    ChangeState<SquadronStateRepair>().Setup(BuildingToAttack);
                }
                else if (CaseToAttack)
                {
                    ChangeState<SquadronStateDig>().Setup(CaseToAttack);
                }
            }

            // Remove action points
            CurrentActionPoints -= CurrentAttackCost;
            CurrentAttackCost += Skills.ExtraAttackCost;
            ++NumAttacksDone;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Squadron hp goes to 0 & squadron goes to dead state
    /// </summary>
    private void Die()
    {
        CurrentStrength = 0;
        ChangeState<SquadronStateDeath>();
    }

    /// <summary>
    /// Remove the number of points from the squadron's health
    /// </summary>
    /// <param name="_ToLose">The number of hp this squadron should lose</param>
    private void LoseStrength(int _ToLose)
    {
        if (IsAlive)
        {
            CurrentStrength -= _ToLose;
            if (CurrentStrength <= 0)
            {
                Die();
                // Transported squadrons die with their carrier because they have no case of their
                // own.
                foreach (Squadron InsideSquadron in m_InsideSquadrons)
                { InsideSquadron.Die(); }
            }
        }
    }

    /// <summary>
    /// Function called when attack animation is finished for one squadron
    /// </summary>
    /// <param name="_IsAttacking">Did I attack or did I defend</param>
    /// <param name="_StrengthLost">How much strength did I lose</param>
    public void EndAttack(bool _IsAttacking, int _StrengthLost)
    {
        // De allow the caller to continue from this event call
        if (OnEndAttackEvent != null)
        {
            // The event is cleared after it is invoked, so handlers added for the next action are
            // not fired by a stale call.
            OnEndAttackEvent(this);
            OnEndAttackEvent = null;
        }

        // Give some xp if this squadron attacked
        if (_IsAttacking)
        { AddXP(XP_PER_FIGHT); }

        // Remove hp from the squadron depending on the attack damage
        if (_StrengthLost > 0)
        { LoseStrength(_StrengthLost); }

        // If this is still alive, switch to basic state
        if (IsAlive)
        { ChangeState<SquadronStateBasic>(); }
    }

    /// <summary>
    /// First method call when winning an attack on mouse down released
    /// </summary>
    public void WonAttack()
    {
        AddXP(XP_PER_FIGHT_WON);
    }
    #endregion

    #region Rotate

    /// <summary>
    /// Check if a squadron can turn toward a specific direction
    /// </summary>
    /// <param name="_Rotation">the rotation on Z axis of the current hexagon between 0 and 5</param>
    /// <returns>True if this squadron can be rotated toward this side</returns>
    public bool CanTurnToward(int _Rotation)
    {
        // Get the right cases
        _Rotation = HexagonHelper.GetRotationToSideOrReverse(_Rotation);
        int OpposedRotation = HexagonHelper.GetOppositeSide(_Rotation);

        // Check if this squad does have a second one linked or not
        return Skills.CanRotate && (!Skills.IsTwoCasesLong || (LinkedCase != null && LinkedCase.SurroundingCases[OpposedRotation] != null && LinkedCase.SurroundingCases[OpposedRotation].IsReachable(this)));
    }

    /// <summary>
    /// Called from the outside, rotate the current squadron depending on the position in parameter
    /// </summary>
    /// <param name="_Rotation">the rotation on Z axis of the current hexagon between 0 and 5</param>
    public void TurnToward(int _Rotation)
    {
        if (CanTurnToward(_Rotation))
        {
            // Rotate the squadron
            Vector3 Rotation = transform.localEulerAngles;
            Rotation.y = HexagonHelper.ComputeRotationFromTiled(_Rotation);
            transform.localEulerAngles = Rotation;

            // Try to link the secondary case (only done if squadron is rotated 2 cases long)
            LinkSecondaryCase(_Rotation);
        }
    }
    #endregion

    #region Move

    /// <summary>
    /// Lock the squadron so that it cannot move anymore (but is still able to rotate)
    /// </summary>
    public void LockSquadron()
    {
        IsLocked = true;
    }

    /// <summary>
    /// Allow the squadron to move
    /// </summary>
    public void UnlockSquadron()
    {
        IsLocked = false;
    }

    /// <summary>
    /// Indicates if a squadron can move: it is alive & not locked
    /// </summary>
    /// <returns>True if squadron isn't locked</returns>
    public bool CanMove()
    {
        return (!IsLocked
            && !Skills.IsStatic // Not a static object to be destroyed
            && (LastActionDone != eActionDone.Attack || Skills.CanMoveAndAttack) // Check if can move difference as it attacked before
            && (CurrentActionPoints > 0) // As it needs at least one to move                                  
            );
    }

    /// <summary>
    /// Indicates what garrison this has left
    /// </summary>
    /// <param name="_GarrisonFrom"></param>
    public void LeaveGarrison(IGarrison _GarrisonFrom)
    {
        GarrisonLeft = _GarrisonFrom;
    }

    /// <summary>
    /// Reenter the garrison if it can't go anywhere
    /// </summary>
    /// <returns>Indicates if it could go back in the garrison</returns>
    public bool ReenterGarrison()
    {
        // Check if this did leave in a garrison 
        if (GarrisonLeft != null)
        {
            Debug.Log(this + " couldn't go anywhere, going back to " + GarrisonLeft);
            GarrisonLeft.GarrisonUnit(this);
            GarrisonLeft = null;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Try to move this squadron toward a new location on the map
    /// </summary>
    /// <param name="_EndNode">The final node to travel to</param>
    /// <param name="_EndMoveDelegate">A delegate that indicates to the caller that it can continue</param>
    /// <returns>True if animation will occur</returns>
    public bool Move(SquadronPathNode _EndNode, OnEndState _EndMoveDelegate)
    {
        if (CanMove() && _EndNode != null && _EndNode.NodeCase != null && _EndNode.IsReachable)
        {
            gameObject.SetActive(true);

            // Compute the start and end coordinates
            int XCoord, ZCoord;

            HexagonHelper.ComputePositionFromGlobal(transform.position, out XCoord, out ZCoord);

            int XEnd, ZEnd;
            HexagonHelper.ComputePositionFromGlobal(_EndNode.NodeCase.transform.position, out XEnd, out ZEnd);

            // Check if we have enough movement to reach our final destination
            if (_EndNode.DistanceToStart <= CurrentActionPoints)
            {
                // Reset well
                GarrisonLeft = null;

                LastActionDone = eActionDone.Move;
                OnEndMoveEvent += _EndMoveDelegate;
                int iDistanceToStart = Mathf.RoundToInt(_EndNode.DistanceToStart);

                // Remove the amount of movement we need
                CurrentActionPoints -= iDistanceToStart;

                ChangeState<SquadronStateMove>().SetupPath(_EndNode, iDistanceToStart);

                return true;
            }
        }
        // On any failure, a squadron that has just left a garrison goes back into it rather than
        // being left standing on the transport's case.
        ReenterGarrison();
        return false;
    }

    /// <summary>
    /// Call this function to end the move, making squadron not move anymore
    /// </summary>
    public void EndMove(int _MoveCostNotUsed)
    {
        // First give back the remaining action points not used by animation speed miscalculation
        CurrentActionPoints += _MoveCostNotUsed;

        // Then indicate that movement has ended if there is a callback available on it
        if (OnEndMoveEvent != null)
        {
            OnEndMoveEvent(this);
            OnEndMoveEvent = null;
        }
    }
    #endregion

    #region Pathfinding

    /// <summary>
    /// Called from the particular state in charge of displaying nodes, should re-compute pathfindings
    /// </summary>
    public void StartPathfinding()
    {
        if (!m_Pathfinding.PathComputed)
        { m_Pathfinding.ComputeAllPaths(); }
    }

    // Select every node reachable this turn
    private void DisplayNodes(SquadronPathNode _CurrentNode)
    {
        // Get the end nodes list
        List<SquadronPathNode> EndNodes = GetReachableNodes();

        // Iterate through every one of them
        foreach (SquadronPathNode EndNode in EndNodes)
        {
            // Select it
            if (Skills.CanMoveAndAttack && (CurrentActionPoints - EndNode.DistanceToStart >= CurrentAttackCost))
            { EndNode.NodeCase.Select(CaseSelection.eHexagonType.Move); }
            else
            { EndNode.NodeCase.Select(CaseSelection.eHexagonType.MoveAttack); }
                        
            // If there is an enemy, always unselect it
            if(EndNode.NodeCase.LinkedSquadron != null)
            {
                EndNode.NodeCase.UnselectHexagon(false);
            }
        }

    }

    public void DisplayPathfinding()
    {
        if (m_Pathfinding.PathComputed)
            DisplayNodes(m_Pathfinding.StartNode);
    }

    // Recursive till we get the full tree populated
    void HideNodes(SquadronPathNode _CurrentNode)
    {
        // Get the end nodes list
        if (_CurrentNode != null)
        {
            // Select it
            _CurrentNode.NodeCase.UnselectHexagon(false);

            foreach (SquadronPathNode BranchNode in _CurrentNode.ChildrenNode)
                HideNodes(BranchNode);
        }
    }

    public void HidePathfinding()
    {
        if (m_Pathfinding.PathComputed)
            HideNodes(m_Pathfinding.StartNode);
    }

    /// <summary>
    /// Check if this squad can move and attack from a specific node
    /// </summary>
    /// <param name="_EndNode">The node to compare with</param>
    /// <returns>True if it can</returns>
    public bool CanMoveAndAttackFromNode(SquadronPathNode _EndNode)
    {
        // Squadrons that can neither fight nor repair always pass, because they have no attack
        // cost to keep in reserve.
        return ((!Skills.CombatSquad && !Skills.RepairSquad) || (CurrentActionPoints - _EndNode.DistanceToStart >= CurrentAttackCost));
    }

    /// <summary>
    /// Retrieve all node in the path that are reachable this turn
    /// </summary>
    /// <returns>a list containing all nodes that are reachable</returns>
    public List<SquadronPathNode> GetReachableNodes()
    {
        // Find all end nodes
        List<SquadronPathNode> EndNodes = new List<SquadronPathNode>();

        // Find all nodes to browse in bfs
        List<SquadronPathNode> NodesToBrowse = new List<SquadronPathNode>();

        // Push start node
        NodesToBrowse.Add(m_Pathfinding.StartNode);

        // Start search
        while (NodesToBrowse.Count > 0)
        {
            // A breadth-first walk of the whole path tree: children are queued even when their
            // parent is out of reach.
            SquadronPathNode Node = NodesToBrowse[0];
            if (Node.DistanceToStart <= CurrentActionPoints && Node.NodeCase != null && Node.IsReachable)
            {
                // A two-case unit needs a reachable neighbour to hold its rear half.
                if (!Skills.IsTwoCasesLong || Node.HasNeighbourReachable() != -1)
                    EndNodes.Add(Node);
            }

            // Push all children
            foreach (SquadronPathNode ChildNode in Node.ChildrenNode)
            {
                NodesToBrowse.Add(ChildNode);
            }

            // Remove current node
            NodesToBrowse.RemoveAt(0);
        }

        // Return the whole tree populated
        return EndNodes;
    }

    public void ClearPathfinding()
    {
        m_Pathfinding.Clear();
    }

    /// <summary>
    /// Get the OneToOne path from the start to the case we want, if it is reachable
    /// </summary>
    /// <param name="_EndCase">The case to test if reachable</param>
    /// <returns>The node where we want to go, or null if it cannot be reached</returns>
    public SquadronPathNode FindPathToCase(Case _EndCase)
    {
        if (_EndCase.IsReachable(this))
        {
            // Search in the tree for this particular entry
            SquadronPathNode ReturnNode = m_Pathfinding.StartNode.GetChildrenNodeFromCase(_EndCase);
            if (ReturnNode == null || ReturnNode.DistanceToStart > CurrentActionPoints)
                return null;

            return ReturnNode;
        }
        else
            return null;
    }

    // Display or hide the path between the start and the end node
    public void DisplayNodePath(SquadronPathNode _EndNode, bool _ToDisplay)
    {
        // Light or unlight the Node selected and each Node of the path up to the root of the tree
        if (_ToDisplay)
            _EndNode.NodeCase.Select(Informations.Country, false);
        else
            _EndNode.NodeCase.Unselect(false);

        // Move up in the tree
        _EndNode = _EndNode.ParentNode;

        // Until we reach the special root node that has a null NodeCase
        while (_EndNode != null && _EndNode.ParentNode != null)
        {
            // Light Case & ring
            if (_EndNode.NodeCase != null)
            {
                if (_ToDisplay)
                    _EndNode.NodeCase.Select(CaseSelection.eHexagonType.Move);
                else
                    _EndNode.NodeCase.Unselect(false);

                // If there is an enemy, always unselect it
                if (_EndNode.NodeCase.LinkedSquadron != null)
                {
                    _EndNode.NodeCase.Unselect(false);
                }
            }
            // Iterate
            _EndNode = _EndNode.ParentNode;
        }
    }
    #endregion

    #region Heal
    public int CostToHeal()
    {
        // Integer math with the multiply done first. Example: Cost 30, Strength 20,
        // CurrentStrength 15 gives 30 * 5 / 20 = 7. This divides by zero if Strength is 0.
        return Skills.Cost * (Skills.Strength - CurrentStrength) / Skills.Strength; // Cost per hp
    }
    
    /// <summary>
    /// Heal this squadron and all squadrons in it
    /// </summary>
    public void HealSquadron()
    {
        int GoldCost = CostToHeal();

        // Take the person turn to get the money & check if he has enough
        if (GameManager.Instance.CurrentPlayer.Resources < GoldCost)
        {
            Debug.Log(this + "couldn't be healed!");
            return;
        }

        GameManager.Instance.CurrentPlayer.ChangeResources(-GoldCost);

        // Then force to have no more action points left
        ClearActionPoints();

        // Cough this guy out of the building and heal him
        CurrentStrength = Skills.Strength;
        if (SquadronElements != null)
        {
            foreach (SquadronParticleElement Element in SquadronElements)
            { Element.Reset(); }
        }
        // The object is hidden after healing, the same way a garrisoned unit is.
        gameObject.SetActive(false);

        Debug.Log(this + "was healed!");
    }
    #endregion
}
