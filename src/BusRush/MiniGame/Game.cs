using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BR;
using BR.Store;
using Random = UnityEngine.Random;
using BusRush.MiniGame.UI;

namespace BusRush.MiniGame
{
    public class Game : MonoBehaviour
    {
        /// <summary>
        /// Signature shared by OnCharacterUpdated and OnCoinsUpdated; the int passed is the new
        /// total, not the increment: CheckConsumable passes m_points after adding one, and the
        /// coins setter passes m_coins after assignment.
        /// </summary>
        public delegate void Grabbed(int quantity);
        /// <summary>
        /// Raised from CheckConsumable each time food is eaten, with m_points, the number of foods
        /// eaten this round. Static, so listeners subscribe without needing a reference to this
        /// instance.
        /// </summary>
        public static Grabbed OnCharacterUpdated;
        /// <summary>
        /// Raised by the coins setter on every assignment, including the reset to 0 in InitGame, so
        /// listeners see the counter cleared at the start of each round.
        /// </summary>
        public static Grabbed OnCoinsUpdated;

        /// <summary>
        /// Carries the collectable's type and that type's running total for the round, as held in
        /// the matching CollectableInfo entry.
        /// </summary>
        public delegate void CollectableGrabbed(CollectableType collectableType, int quantity);
        public static CollectableGrabbed OnCollectableUpdated;///<collectable updated event list

        /// <summary>
        /// Per-type tally of items picked up this round; m_collectableGrabbed holds one entry per
        /// CollectableType value below max, and GivePrizes converts the quantities into inventory
        /// when the round ends or is left.
        /// </summary>
        public class CollectableInfo
        {
            public CollectableType collectableType;
            public int quantity;
        }
        /// <summary>
        /// Null until the first InitGame and rebuilt each round, so a reference taken earlier keeps
        /// the previous round's counts.
        /// </summary>
        public List<CollectableInfo> collectableGrabbed => m_collectableGrabbed;
        private List<CollectableInfo> m_collectableGrabbed = null;

        /// <summary>
        /// The board is maxX by maxY cells. InitTable marks index 0 and index 14 on each axis as
        /// Limit, leaving cells 1 to 13 playable. Grid cell (x, y) is drawn at world (x, 0, y), so
        /// grid y runs along world z and Up means world forward.
        /// </summary>
        private const int maxX = 15;
        private const int maxY = 15;
        /// <summary>
        /// Backing field for coins; write through the property so OnCoinsUpdated fires.
        /// </summary>
        private int m_coins = 0;

        /// <summary>
        /// Grid cell of the head when ClearField builds the snake; the two starting body nodes go
        /// at y + 1 and y + 2, which is why TrySwipe refuses Up before the round starts.
        /// </summary>
        [SerializeField]
        private PositionVector startPosition;
        [SerializeField]
        private GameObject guidePrefab;
        /// <summary>
        /// Seconds per grid step at the slow end. InitGame starts at 85% of it (0.3 × 0.85 = 0.255
        /// s), and every later change to moveRate is clamped between minMoveRate and this value.
        /// </summary>
        public float startMoveRate = 0.3f;
        public float minMoveRate = 0.1f;
        /// <summary>
        /// Base step for changing moveRate: eating food subtracts it weighted by speedCurve, while
        /// ice adds three times it.
        /// </summary>
        public float moveIncrement = 0.1f;
        /// <summary>
        /// Seconds between attempts of SpawnConsumablesRoutine; an attempt only spawns when at
        /// least one object charge is stored.
        /// </summary>
        public float consumableSpawnTime = 5f;
        public float minConsumableSpawnTime = 1f;
        /// <summary>
        /// Seconds between attempts of SpawnCashRoutine; ticketSpawnChance is the probability that
        /// an attempt goes ahead once a charge and a free ticket slot exist.
        /// </summary>
        public float ticketSpawnRate = 15f;
        public float ticketSpawnChance = 0.5f;
        /// <summary>
        /// Charges added per food eaten outside the tutorial. With the defaults every food earns
        /// one consumable charge and half a ticket charge, so a moving ticket needs two foods.
        /// </summary>
        public float objectChargesPerCollection = 1f;
        public float ticketChargesPerCollection = 0.5f;
        /// <summary>
        /// Period in foods for collectable spawns: CheckConsumable tries a collectable when
        /// m_points is a multiple of this. Start may replace it from remote config.
        /// </summary>
        public int intervalSpawnCollectableToFood = 1;
        /// <summary>
        /// Probability from 0 to 1 that a collectable spawns on a qualifying food. With this at 1
        /// and an interval of 1, every food is followed by a collectable and the next food waits
        /// two seconds.
        /// </summary>
        [SerializeField]
        private float m_collectableSpawnChange = 1f;
        public float autoDestroyCashTime = 15f;
        /// <summary>
        /// How long ice and lightning lie on the board before AutoDestroy clears them.
        /// </summary>
        public float autoDestroyPowerUpTime = 15f;
        /// <summary>
        /// Handed to each BombController as explosionTime when SpawnConsumable places a bomb.
        /// </summary>
        public float bombExplosionTime = 5f;

        /// <summary>
        /// How many times InitGame calls SpawnObstacle outside the tutorial; each call may place
        /// nothing if no clear 4 by 4 area turns up.
        /// </summary>
        [SerializeField]
        private int m_obstacleNumber = 4;

        /// <summary>
        /// Occupancy of every cell, indexed [x, y]. Snake nodes are not written here;
        /// CheckSnakePosition and CanMove look at node positions instead.
        /// </summary>
        private GameMatrixData[,] gameMatrix;
        private Snake _theSnake;
        /// <summary>
        /// Direction pipeline advanced once per step in Update: _previousDirection is the step
        /// before, _currentDirection the step being taken, _nextDirection the turn accepted for the
        /// following step, and _queuedDirection a second turn buffered behind it. None means no
        /// movement.
        /// </summary>
        private Direction _previousDirection = Direction.None;
        private Direction _currentDirection = Direction.None;
        private Direction _nextDirection = Direction.None;
        private Direction _queuedDirection = Direction.None;
        /// <summary>
        /// Set once the head hits something outside the tutorial; Update then calls Suicide each
        /// step instead of moving, stripping the head until no node is left.
        /// </summary>
        private bool _suiciding = false;
        /// <summary>
        /// Why the last move failed, set in MoveSnake: 0 for a Limit cell, 1 for an Obstacle, 3 for
        /// anything else, such as a body node. Suicide and the tutorial's phase 11 message branch
        /// on it.
        /// </summary>
        private int _deathCause = 0;
        /// <summary>
        /// Starts true so Update does nothing until InitGame clears it; set again when the last
        /// node is gone, when a bomb hits the head, or when lightning strikes a snake of one node.
        /// </summary>
        private bool _gameOver = true;
        /// <summary>
        /// True from ClearField until WaitForInitialize finishes; while set, Update doesn't step
        /// and TrySwipe only turns the head in place.
        /// </summary>
        private bool _initializing = true;
        /// <summary>
        /// Current seconds per step, lower is faster. It is also passed to Follower.Move as the
        /// animation time, so movement animations span one step.
        /// </summary>
        [SerializeField]
        private float moveRate;
        /// <summary>
        /// Weights each food's speed-up by its value at m_points / 100, so the curve's x axis maps
        /// 0 to 100 foods onto 0 to 1.
        /// </summary>
        [SerializeField]
        private AnimationCurve speedCurve;
        /// <summary>
        /// Seconds without a food spawn before Update shows the arrow hint over the food; it grows
        /// by 5 each time a hint appears, so each later hint waits longer.
        /// </summary>
        private int _charArrowGuideRate = 5;
        /// <summary>
        /// Stored consumable and ticket charges, filled by eating food and reduced by one per
        /// spawn; the spawn routines only act at 1 or more.
        /// </summary>
        private float currentObjectSpawnCharges;
        private float currentCashSpawnCharges;
        /// <summary>
        /// Foods eaten this round; reported as tail_length and used for food placement and as the
        /// speed curve input.
        /// </summary>
        private int m_points = 0;
        /// <summary>
        /// Name of the last character handed out, passed back to GetRandomUsableCharacter on each
        /// draw.
        /// </summary>
        private string _lastFoodName = string.Empty;
        /// <summary>
        /// Seconds accumulated toward the next step in scaled time, so Time.timeScale 0 freezes
        /// movement.
        /// </summary>
        private float currentTime = 0.0f;
        /// <summary>
        /// Objects that outlive their node or effect (knocked-off heads, explosion and lightning
        /// effects) and are destroyed together in ClearField.
        /// </summary>
        private List<GameObject> _toDestroy;
        /// <summary>
        /// One sprite per snake node in node order; UpdateGraphics repositions and fades them and
        /// drops extras when the snake shrinks.
        /// </summary>
        private List<SpriteRenderer> _guideList;
        /// <summary>
        /// Bombs still on the board; Update polls their exploded flag and triggers OnBombExplosion
        /// for at most one per frame.
        /// </summary>
        private List<BombController> _bombList;
        /// <summary>
        /// Cell of the moving ticket, or null when none is on the board. SpawnCashRoutine only
        /// spawns a ticket while this is null, so at most one exists.
        /// </summary>
        private PositionVector _movingCashPos;
        /// <summary>
        /// Set by SuicideCash ten seconds after a ticket spawns; until then the ticket treats the
        /// border as a wall, afterwards it may run across it and fall.
        /// </summary>
        private bool _movingCashCanSuicide;
        private Direction _movingCashDirection = new Direction();
        /// <summary>
        /// Coins added per food; Start may replace it from remote config, and the tutorial goal
        /// message shows it.
        /// </summary>
        private int m_coinsNumberByFood = 50;
        /// <summary>
        /// Curve given to each new follower for its bounce while it travels to join the tail.
        /// </summary>
        [SerializeField]
        private AnimationCurve _animationCurve;
        /// <summary>
        /// Relative weights for the three consumable kinds; SpawnConsumablesRoutine divides each by
        /// their sum, so they need not add up to 1.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float iceSpawnChance;
        [SerializeField, Range(0f, 1f)]
        private float bombSpawnChance;
        [SerializeField, Range(0f, 1f)]
        private float lightningSpawnChance;
        private int _lightningKills = 0;
        private int _bombKills = 0;
        private int _suicideKills = 0;
        private bool _tutorialMode = false;
        /// <summary>
        /// Step of the scripted tutorial. Stored values are 0 (intro messages), 5 to 8 (scripted
        /// first moves), 10 (free movement), 11 to 20 (after a crash, with only the directions
        /// found open by AdvanceTutorial(11) accepted) and 99 (closing message showing).
        /// </summary>
        private int _tutorialPhase = 0;
        /// <summary>
        /// Shows which directions to press during the tutorial; destroyed when the tutorial
        /// finishes.
        /// </summary>
        [SerializeField]
        private TutorialAnimationController _tutorialAnimator;
        /// <summary>
        /// Per-kind counts indexed 0 lightning, 1 ice, 2 moving ticket, 3 collectable, reallocated
        /// in ClearField. itemGrabbedCount[2] is paid out as PrizeTicket stock in GivePrizes.
        /// </summary>
        private int[] itemGrabbedCount;
        private int[] itemSpawnCount;
        /// <summary>
        /// Time.time of the last food spawn (or of ClearField), which Update compares against
        /// _charArrowGuideRate.
        /// </summary>
        private float _lastPickUpTime;
        /// <summary>
        /// The arrow hint above the food, or null; destroyed whenever new food spawns or the round
        /// ends.
        /// </summary>
        private GameObject _charArrowGuide = null;
        /// <summary>
        /// World position of the current food, used by the arrow hint and the tutorial's camera
        /// focus.
        /// </summary>
        private Vector3 _foodPosition;
        /// <summary>
        /// Guards ClearField so it runs once per round; InitGame resets it.
        /// </summary>
        private bool _clear = false;

        //Analytics
        private float m_timeStartGame = 0f;
        /// <summary>
        /// Realtime marks for the round length reported in snake_finalized: start of the round,
        /// total paused time, and start of the current pause.
        /// </summary>
        private float m_timeGamePaused = 0f;
        private float m_timeStartPause = 0f;

        /// <summary>
        /// The round's coin total; setting it raises OnCoinsUpdated with the new value.
        /// </summary>
        public int coins
        {
            get { return m_coins; }

            set
            {
                m_coins = value;

                if (OnCoinsUpdated != null)
                {
                    OnCoinsUpdated(m_coins);
                }
            }
        }

        /// <summary>
        /// Exposes the live Snake; assigning replaces it without touching node objects or
        /// gameMatrix.
        /// </summary>
        public Snake snake
        {
            get { return _theSnake; }
            set { _theSnake = value; }
        }

        public Direction currentDirection
        {
            get { return _currentDirection; }
        }

        /// <summary>
        /// Writable from outside, which bypasses the perpendicular-turn checks that TrySwipe
        /// applies.
        /// </summary>
        public Direction nextDirection
        {
            get { return _nextDirection; }
            set { _nextDirection = value; }
        }

        public Direction queuedDirection
        {
            get { return _queuedDirection; }
            set { _queuedDirection = value; }
        }

        /// <summary>
        /// Foods eaten this round; the same value OnCharacterUpdated reports.
        /// </summary>
        public int points { get { return m_points; } }

        public bool tutorialMode { get { return _tutorialMode; } }

        /// <summary>
        /// Handle of the running ice tint so a second ice pickup can stop it before starting over.
        /// </summary>
        private Coroutine iceRoutine;
        [SerializeField]
        private Gradient guideColorGradient;
        /// <summary>
        /// Handle of the running countdown, kept so a pause can stop it and a resume can start a
        /// fresh one.
        /// </summary>
        private Coroutine countDownCoroutine;
        private bool gameStateInitialized;

        /// <summary>
        /// The lists are created here rather than in InitGame because ClearField iterates them
        /// before the first round begins.
        /// </summary>
        private void Awake()
        {
            _toDestroy = new List<GameObject>();
            _guideList = new List<SpriteRenderer>();
            _bombList = new List<BombController>();
            _gameOver = true;

            // Awake runs before OnEnable subscribes to GameStateChanged, so the state that is
            // already current is applied once here; a Game created while the state is InGame
            // therefore still starts a round.
            if (!gameStateInitialized)
                OnGameStateChanged(GameStateManager.instance.previous, GameStateManager.instance.state);
        }

        private void Start()
        {
            // Remote config values replace the serialized defaults when the service is present,
            // passing the current values as the fallback.
            if (AlbeTix.BxRemoteConfig.instance != null)
            {
                intervalSpawnCollectableToFood = AlbeTix.BxRemoteConfig.instance.GetIntProperty("spawn_collectable_character_interval_snake", intervalSpawnCollectableToFood);
                m_coinsNumberByFood = AlbeTix.BxRemoteConfig.instance.GetIntProperty("coins_number_by_food_snake", m_coinsNumberByFood);
            }
        }

        private void OnEnable()
        {
            // Each input source ends in OnInGameTouch for positional touches or in OnSwipe for
            // direction commands, and both reach TrySwipe. Every subscription is removed again in
            // OnDisable.
            SwipeTouchController.Touch += OnInGameTouch;
            IngameTouchController.OnInGameTouch += OnInGameTouch;
            DirectionButtonEventManager.ButtonDown += OnSwipe;
            DPADController.ButtonDown += OnSwipe;
            GameStateManager.GameStateChanged += OnGameStateChanged;
            TapController.ButtonDown += OnSwipe;
        }

        private void OnDisable()
        {
            SwipeTouchController.Touch -= OnInGameTouch;
            IngameTouchController.OnInGameTouch -= OnInGameTouch;
            DirectionButtonEventManager.ButtonDown -= OnSwipe;
            DPADController.ButtonDown -= OnSwipe;
            TapController.ButtonDown -= OnSwipe;
            GameStateManager.GameStateChanged -= OnGameStateChanged;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Only the pause half is handled; returning to the app leaves the game paused until
            // PauseGame(false) is called.
            if (pauseStatus)
                PauseGame(pauseStatus);
        }

        /// <summary>
        /// Outside the tutorial a pause only takes effect while InGame, moving to Paused, which
        /// zeroes the time scale in OnGameStateChanged. In the tutorial the pause screen is only
        /// offered from phase 5 on and the state is left alone. Resuming adds the elapsed real time
        /// to m_timeGamePaused and returns to InGame; coming from Paused, OnGameStateChanged then
        /// runs the countdown again when a direction is set.
        /// </summary>
        public void PauseGame(bool isPause)
        {
            if (isPause)
            {
                if (_tutorialMode)
                {
                    if (_tutorialPhase >= 5)
                        GameManager.Instance.ShowPause();
                }
                else
                {
                    if (GameStateManager.instance.state == GameState.InGame && !_tutorialMode)
                    {
                        GameStateManager.instance.ChangeGameState(GameState.Paused);
                        GameManager.Instance.ShowPause();
                    }
                }

                // Recorded for every pause request so the matching resume can measure paused time.
                m_timeStartPause = Time.realtimeSinceStartup;
            }
            else
            {
                m_timeGamePaused += Time.realtimeSinceStartup - m_timeStartPause;
                GameManager.Instance.ShowInGame();
                GameStateManager.instance.ChangeGameState(GameState.InGame);
            }
        }

        void Update()
        {
            // Bomb polling comes before the game-over gate, so explosions already due still
            // resolve. The list is walked from the end and the loop stops after the first exploded
            // bomb, so bombs chained by OnBombExplosion go off on later frames, one per frame.
            for (int i = _bombList.Count; i > 0; i--)
            {
                BombController bomb = _bombList[i - 1];
                if (bomb.exploded)
                {
                    _bombList.Remove(bomb);
                    OnBombExplosion(bomb.x, bomb.y);
                    break;
                }
            }

            // No stepping until InitGame has run and WaitForInitialize has finished.
            if (_gameOver || _initializing)
                return;

            // Fixed-rate stepping: time builds up until one moveRate has passed, then one grid
            // step is taken and the accumulator restarts at zero, dropping any overshoot. With
            // moveRate 0.255 s and 60 fps frames of about 0.0167 s, a step fires every 16th frame.
            currentTime += Time.deltaTime;

            if (currentTime >= moveRate)
            {
                currentTime = 0.0f;

                // Outside the tutorial, when no food has spawned for _charArrowGuideRate seconds
                // and no hint exists, an arrow is placed 1.5 units above the food. Raising the
                // rate by 5 each time means the first hint comes 5 s after a spawn, the next 10 s
                // after its spawn, then 15 s.
                if (!_tutorialMode && (!(bool)_charArrowGuide && (Time.time - _lastPickUpTime) >= _charArrowGuideRate))
                {
                    _charArrowGuide = Instantiate(PrefabList.instance.GetEffect(5), _foodPosition + Vector3.up * 1.5f,
                        Quaternion.identity);

                    _charArrowGuideRate += 5;
                }

                // Once dying, each step removes the head instead of moving the snake.
                if (_suiciding)
                {
                    Suicide();
                    return;
                }
                else
                {
                    // Advance the pipeline: the accepted turn becomes this step's direction and a
                    // queued second turn moves up. Example: heading Down, the player presses Left
                    // then Up within one step; Left becomes _nextDirection and Up is queued, so
                    // the snake goes Left on the following step and Up on the one after.
                    _previousDirection = _currentDirection;
                    _currentDirection = _nextDirection;

                    if (_queuedDirection != Direction.None)
                    {
                        _nextDirection = _queuedDirection;
                        _queuedDirection = Direction.None;
                    }

                    // MoveSnake returns without moving for None, which is how the tutorial holds
                    // the snake still until its first accepted press.
                    MoveSnake(_currentDirection);
                }
            }

            // During the PreGameOver fall sequence, holding a finger or mouse button runs time at
            // double speed; releasing restores normal speed.
            if (GameStateManager.instance.state == GameState.PreGameOver)
            {
                if (Input.touchCount > 0 || Input.GetMouseButton(0))
                {
                    if (Time.timeScale != 2f)
                        Time.timeScale = 2f;

                }
                else
                {
                    if (Time.timeScale != 1)
                        Time.timeScale = 1f;

                }

            }
        }

        /// <summary>
        /// Tears down the previous round and builds a fresh three-node snake; play itself starts in
        /// InitGame. Coroutines are stopped first so spawners and timers from the old round can't
        /// write into the new board.
        /// </summary>
        private void ClearField()
        {
            if (_clear)
                return;

            _clear = true;
            // Blocks stepping until the next round's WaitForInitialize clears it.
            _initializing = true;
            StopAllCoroutines();
            _lastPickUpTime = Time.time;
            // Four slots each, indexed as described on the fields; reallocating zeroes them.
            itemGrabbedCount = new int[4];
            itemSpawnCount = new int[4];
            // No ticket survives a reset, so SpawnCashRoutine may place one in the new round.
            _movingCashPos = null;

            // Node objects are destroyed here, while the Snake object itself is replaced a few
            // lines below.
            if (_theSnake != null)
            {
                foreach (var node in _theSnake.GetNodes())
                {
                    Destroy(node.gameObject);
                }
            }

            foreach (var obj in _toDestroy)
            {
                Destroy(obj);
            }

            _toDestroy.Clear();

            foreach (var sprite in _guideList)
            {
                Destroy(sprite.gameObject);
            }

            _guideList.Clear();
            _bombList.Clear();

            // The board is reset before the snake is placed, and objects left on interior cells
            // are destroyed there.
            InitTable();

            // Head: the default character at startPosition, turned 180° about y so it faces world
            // −z, matching the Down direction the round starts with. Follower is the component
            // UpdateGraphics drives on each step.
            GameObject prefab = PrefabList.instance.GetCharacterUsableDefault();
            _lastFoodName = prefab.name;
            prefab.transform.SetPositionAndRotation(new Vector3(startPosition.x, 0f, startPosition.y), Quaternion.Euler(0f, 180f, 0f));
            prefab.name = prefab.name;
            prefab.AddComponent<Follower>();
            _theSnake = new Snake(startPosition.x, startPosition.y, prefab);

            // Two body nodes trail at y + 1 and y + 2, each draw passing the previous character's
            // name. They're marked initialized at once so collision checks count them from the
            // first step, whereas a node grown from food becomes initialized only when it reaches
            // its cell.
            for (int i = 1; i <= 2; i++)
            {
                prefab = PrefabList.instance.GetRandomUsableCharacter(_lastFoodName);
                prefab.transform.SetPositionAndRotation(new Vector3(startPosition.x, 0f, startPosition.y + i), Quaternion.Euler(0f, 180f, 0f));
                _lastFoodName = prefab.name;
                prefab.name = prefab.name;
                prefab.AddComponent<Follower>();
                _theSnake.Grow(prefab, new PositionVector(startPosition.x, startPosition.y + i));
                _theSnake.GetNode(i).initialized = true;
            }
        }

        /// <summary>
        /// Starts a round on the board ClearField prepared: resets counters and directions, places
        /// food and obstacles and starts the coroutines. ClearField must run first, since it builds
        /// the snake that SpawnFood and the guide sprites read.
        /// </summary>
        private void InitGame()
        {
            _clear = false;
            _initializing = true;
            _gameOver = false;
            _suiciding = false;
			// Read from preferences each round, so the scripted layout below applies only while
			// PrefsManager reports tutorial mode.
			_tutorialMode = PrefsManager.Instance.IsModeTutorial();
            _tutorialPhase = 0;
            SpawnFood();
            // Starting the accumulator full makes the first step fire on the first Update after
            // _initializing clears.
            currentTime = moveRate;
            currentObjectSpawnCharges = 0f;
            currentCashSpawnCharges = 0f;
            _currentDirection = Direction.None;
            _nextDirection = Direction.None;
            _queuedDirection = Direction.None;
            // Rounds start at 85% of startMoveRate and the tutorial slows that by half again: with
            // the default 0.3 s this is 0.255 s, or 0.3825 s in the tutorial.
            moveRate = startMoveRate * 0.85f;

            if (_tutorialMode)
            {
                moveRate *= 1.5f;
            }

            coins = 0;
            m_points = 0;
            _lightningKills = 0;
            _bombKills = 0;
            _suicideKills = 0;

            //setup guide arrows
            _guideList.Add(Instantiate(guidePrefab,
                    _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(_theSnake.GetNode(0).gameObject.transform.up)).
                GetComponent<SpriteRenderer>());
            // One guide sprite per starting node, each placed on its node; later foods add one
            // each in CheckConsumable.
            _guideList.Add(Instantiate(guidePrefab,
                    _theSnake.GetNode(1).gameObject.transform.position, Quaternion.LookRotation(_theSnake.GetNode(1).gameObject.transform.up)).
                GetComponent<SpriteRenderer>());
            _guideList.Add(Instantiate(guidePrefab,
                    _theSnake.GetNode(2).gameObject.transform.position, Quaternion.LookRotation(_theSnake.GetNode(2).gameObject.transform.up)).
                GetComponent<SpriteRenderer>());

            // The tutorial uses a fixed layout, two obstacles at (12, 3) and (4, 10) dropped in
            // from 15 to 20 units up, instead of random ones. Unity appends "(Clone)" to
            // instantiated copies, and the Substring removes those seven characters so the name
            // matches the prefab.
            if (_tutorialMode)
            {
                gameMatrix[12, 3].code = GameObjectCode.Obstacle;
                gameMatrix[12, 3].gameObject = Instantiate(PrefabList.instance.GetRandomObstacle(),
                    new Vector3(12f, Random.Range(15f, 20f), 3f), Quaternion.Euler(0f, Random.Range(0, 359), 0f));
                gameMatrix[12, 3].gameObject.name = gameMatrix[12, 3].gameObject.name.Substring(0, gameMatrix[12, 3].gameObject.name.Length - 7);
                gameMatrix[4, 10].code = GameObjectCode.Obstacle;
                gameMatrix[4, 10].gameObject = Instantiate(PrefabList.instance.GetRandomObstacle(),
                    new Vector3(4f, Random.Range(15f, 20f), 10f), Quaternion.Euler(0f, Random.Range(0, 359), 0f));
                gameMatrix[4, 10].gameObject.name = gameMatrix[4, 10].gameObject.name.Substring(0, gameMatrix[4, 10].gameObject.name.Length - 7);
                objectChargesPerCollection *= 0.33f;
                // The HUD's pause is disabled until the tutorial's closing step enables it again.
                HUDController hud = FindObjectOfType<HUDController>();

                if (hud != null)
                {
                    hud.pauseEnabled = false;
                }

                // With control scheme 4 the pad starts with its button graphics hidden;
                // AdvanceTutorial(5) resets them when the first move is taught.
                if (_tutorialMode && _tutorialPhase == 0)
                {
                    if (PrefsManager.Instance.GetControl() == 4)
                    {
                        DPADController dpad = FindObjectOfType<DPADController>();
                        if (dpad != null)
                            dpad.HideButtonGraphics();
                    }
                }
            }
            else
            {
                // Obstacles are placed one at a time, so each placement sees the ones before it
                // and keeps its clear 4 by 4 area.
                for (int i = m_obstacleNumber - 1; i >= 0; i--)
                {
                    SpawnObstacle();
                }
            }

            // The spawn routines start with the round; the countdown shows 3, 2, 1, 0 for half a
            // second each (scale 2), about 2 s of in-game time, and WaitForInitialize releases
            // movement after 2.2 s, just after the count ends.
            StartCoroutine(SpawnConsumablesRoutine());
            StartCoroutine(SpawnCashRoutine());
            countDownCoroutine = StartCoroutine(CountDownCoroutine(3, 2f, false));
            StartCoroutine(WaitForInitialize(2.2f));

            if (!_tutorialMode)
            {
                // Outside the tutorial the snake faces Down from the start; the tutorial leaves
                // None so the snake stands still until the first scripted press.
                _nextDirection = Direction.Down;
                _currentDirection = Direction.Down;
            }

            ///<init collectable list
            m_collectableGrabbed = new List<CollectableInfo>();
            // One entry per CollectableType value below max, added in reverse order. Later lookups
            // use Find by type and rely on each type having an entry.
            for (int i = (int)CollectableType.max - 1; i >= 0; --i)
            {
                m_collectableGrabbed.Add(new CollectableInfo()
                {
                    collectableType = (CollectableType)i
                });
            }

            if (AnalyticsEventSender.Instance != null)
            {
                // The tutorial logs its own begin event; snake_initialized for a tutorial round is
                // logged when the tutorial finishes.
                if (_tutorialMode)
                {
                    AnalyticsEventSender.Instance.LogEvent("snake_tutorial_begin");
                }
                else
                {
                    AnalyticsEventSender.Instance.LogEvent("snake_initialized");
                }
            }

            // Realtime rather than scaled time, so time-scale changes during the round don't
            // distort the reported length.
            m_timeStartGame = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Resets the interior to Empty, destroying the object each cell held, and rewrites the
        /// border ring as Limit. The array is allocated once and reused across rounds.
        /// </summary>
        private void InitTable()
        {
            if (gameMatrix == null)
            {
                gameMatrix = new GameMatrixData[maxX, maxY];
            }

            for (int i = 1; i < maxX - 1; i++)
            {
                for (int j = 1; j < maxY - 1; j++)
                {
                    gameMatrix[i, j].code = GameObjectCode.Empty;
                    Destroy(gameMatrix[i, j].gameObject);
                }
            }

            // Columns x = 0 and x = 14 for every y here, then rows y = 0 and y = 14 for every x in
            // the next loop; corners are written twice.
            for (int i = 0; i < maxX; i++)
            {
                gameMatrix[0, i].code = GameObjectCode.Limit;
                gameMatrix[maxX - 1, i].code = GameObjectCode.Limit;
            }

            for (int j = 0; j < maxY; j++)
            {
                gameMatrix[j, 0].code = GameObjectCode.Limit;
                gameMatrix[j, maxY - 1].code = GameObjectCode.Limit;
            }
        }

        /// <summary>
        /// Places the moving ticket on a free cell and starts its ten-second wait before it may
        /// leave across the border. Called from SpawnCashRoutine when a charge is stored and no
        /// ticket exists.
        /// </summary>
        private void SpawnMovingTicket()
        {
            // Random start in 1 to 14 on each axis, since Random.Range excludes the upper bound.
            // The loop below walks right along the row, wrapping to x = 1 of the next row and from
            // the top row back to y = 1, until a cell is Empty with no initialized node, trying at
            // most 101 cells. Example: from an occupied (13, 6) it tries (14, 6), a Limit, then
            // (1, 7).
            int x = Random.Range(1, maxX);
            int y = Random.Range(1, maxY);
            int i = 0;

            while ((i <= 100) && ((gameMatrix[x, y].code != GameObjectCode.Empty) || CheckSnakePosition(x, y)))
            {
                i += 1;
                x += 1;

                if ((x >= maxX))
                {
                    x = 1;
                    y += 1;

                    if ((y >= maxY))
                    {
                        y = 1;
                    }
                }
            }
            // Uses up one of the cash charges stored by eating food.
            currentCashSpawnCharges -= 1;
            _movingCashPos = new PositionVector(x, y);
            _movingCashCanSuicide = false;
            gameMatrix[x, y].code = GameObjectCode.MovingTicket;
            GameObject fong = PrefabList.instance.GetCoin(0);
            gameMatrix[x, y].gameObject = Instantiate(fong, new Vector3(x, 0f, y), (Quaternion.Euler(0f, 0f, 0f)));
            gameMatrix[x, y].gameObject.name = fong.name;

            // Ten seconds after spawning, the ticket may run off the board.
            StartCoroutine(SuicideCash(10f));
			itemSpawnCount[2] += 1;
		}

        /// <summary>
        /// Places the next food character. Tutorial rounds use scripted cells for the first and
        /// later foods; otherwise the first five foods land within about 4 cells of the head and
        /// later ones anywhere. The chosen cell is then moved forward by the same free-cell scan as
        /// the other spawners.
        /// </summary>
        private void SpawnFood()
       {
            int x, y;

            if (_tutorialMode)
            {
                if (_tutorialPhase == 0)
                {
                    // (4, 3) is the tutorial's first food; MoveSnake's phase 6 and 7 checks watch
                    // for the head reaching x = 4 with y from 1 to 3, the food cell or the two
                    // cells below it.
                    x = 4;
                    y = 3;
                }
                else
                {
                    // Phase 10 placement depends on the snake's length: with five nodes the next
                    // food goes to (7, 7), otherwise to (3, 8).
                    if (_tutorialPhase == 10)
                    {
                        if (_theSnake.NodeCount == 5)
                        {
                            x = 7;
                            y = 7;
                        }
                        else
                        {
                            x = 3;
                            y = 8;
                        }
                    }
                    else
                    {
                        // Near-head placement: Random.Range excludes its upper bound, so after
                        // clamping to 0..15, x is drawn from head.x − 4 to head.x + 3. Example: a
                        // head at (7, 5) gives x in 3..10 and y in 1..8.
                        if (m_points < 5)
                        {
                            x = Random.Range(Mathf.Clamp(_theSnake.position.x - 4, 0, maxX), Mathf.Clamp(_theSnake.position.x + 4, 0, maxX));
                            y = Random.Range(Mathf.Clamp(_theSnake.position.y - 4, 0, maxY), Mathf.Clamp(_theSnake.position.y + 4, 0, maxY));
                        }
                        else
                        {
                            x = Random.Range(1, maxX);
                            y = Random.Range(1, maxY);
                        }
                    }
                }
            }
            else
            {
                if (m_points < 5)
                {
                    // Same rule outside the tutorial: the first five foods stay close to the head,
                    // later ones use the whole board.
                    x = Random.Range(Mathf.Clamp(_theSnake.position.x - 4, 0, maxX), Mathf.Clamp(_theSnake.position.x + 4, 0, maxX));
                    y = Random.Range(Mathf.Clamp(_theSnake.position.y - 4, 0, maxY), Mathf.Clamp(_theSnake.position.y + 4, 0, maxY));
                }
                else
                {
                    x = Random.Range(1, maxX);
                    y = Random.Range(1, maxY);
                }
            }

            int j = 0;

            // Same forward scan as the other spawners, wrapping at the board edge, at most 101
            // tries.
            while ((j <= 100) && ((gameMatrix[x, y].code != GameObjectCode.Empty) || CheckSnakePosition(x, y)))
            {
                j += 1;
                x += 1;

                if (x >= maxX)
                {
                    x = 1;
                    y += 1;

                    if (y >= maxY)
                    {
                        y = 1;
                    }
                }
            }

            // The food object is itself a character: CheckConsumable grows the snake with this
            // same GameObject when the head reaches the cell.
            gameMatrix[x, y].code = GameObjectCode.Food;
            GameObject prefab = PrefabList.instance.GetRandomUsableCharacter(_lastFoodName);
            _lastFoodName = prefab.name;
            _foodPosition = new Vector3(x, 0f, y);
            if (prefab != null)
            {
                // Spawn effect on the food cell, destroyed after one second, as the other spawners
                // do too.
                GameObject spawnEffect = Instantiate(PrefabList.instance.GetEffect(4), _foodPosition, Quaternion.identity);
                Destroy(spawnEffect, 1f);
                prefab.transform.SetPositionAndRotation(_foodPosition, Quaternion.Euler(0f, 180f, 0f));
                gameMatrix[x, y].gameObject = prefab;
                gameMatrix[x, y].gameObject.name = prefab.name;
            }

            // Restarts the idle timer for the arrow hint and removes any hint still pointing at
            // the old food.
            _lastPickUpTime = Time.time;

            if ((bool)_charArrowGuide)
                Destroy(_charArrowGuide);

            SoundManager.instance.PlaySpawning();
        }

        /// <summary>
        /// Drops one obstacle onto a clear 4 by 4 area: the square spans x − 2 to x + 1 and y − 2
        /// to y + 1 and must hold only Empty cells with no initialized node. Column 7 (maxX / 2) is
        /// never used. Example: (5, 9) checks x 3..6 and y 7..10. If no spot passes within 101
        /// steps, nothing is placed.
        /// </summary>
        private void SpawnObstacle()
        {
            // Random.Range(2, 14) gives 2..13, so the checked square reaches index 0 at lowest and
            // 14 at highest and stays inside the array.
            int i = Random.Range(2, 14);
            int j = Random.Range(2, 14);

            if (i == 7)
            {
                i += 1;
            }

            bool result = true;

            for (int k = -2; k < 2; k++)
            {
                for (int l = -2; l < 2; l++)
                {
                    result = result && gameMatrix[i + k, j + l].code == GameObjectCode.Empty && !CheckSnakePosition(i + k, j + l) && i != 7;
                }
            }

            int m = 0;

            // Scan forward with wrap inside 2..13 on both axes; column 7 is skipped with continue
            // before the square is checked.
            while (m <= 100 && !result)
            {
                m++;
                i++;

                if (i >= maxX - 1)
                {
                    i = 2;
                    j++;

                    if (j >= maxY - 1)
                    {
                        j = 2;
                    }
                }

                if (i == maxX / 2)
                {
                    continue;
                }

                result = true;

                for (int k = -2; k < 2; k++)
                {
                    for (int l = -2; l < 2; l++)
                    {
                        result = result && (gameMatrix[i + k, j + l].code == GameObjectCode.Empty) && !CheckSnakePosition(i + k, j + l);
                    }
                }
            }

            if (result)
            {
                gameMatrix[i, j].code = GameObjectCode.Obstacle;
                float randomRotation = 0f;
                // Spawned 20 to 25 units above its cell with no rotation.
                gameMatrix[i, j].gameObject = Instantiate(PrefabList.instance.GetRandomObstacle(), new Vector3(i, UnityEngine.Random.Range(20f, 25f), j), Quaternion.Euler(0f, randomRotation, 0f));
                gameMatrix[i, j].gameObject.name = gameMatrix[i, j].gameObject.name.Substring(0, gameMatrix[i, j].gameObject.name.Length - 7);
            }
        }

        /// <summary>
        /// Places a random collectable on a free cell found by the usual scan. It draws one charge
        /// from the same pool as SpawnMovingTicket, and unlike ice and lightning it has no
        /// AutoDestroy timer, so it stays until eaten, a bomb clears it, or the board is reset.
        /// </summary>
        private void SpawnCollectable()
        {
            int x = Random.Range(1, maxX);
            int y = Random.Range(1, maxY);
            int i = 0;

            while ((i <= 100) && ((gameMatrix[x, y].code != GameObjectCode.Empty) || CheckSnakePosition(x, y)))
            {
                i += 1;
                x += 1;

                if ((x >= maxX))
                {
                    x = 1;
                    y += 1;

                    if ((y >= maxY))
                    {
                        y = 1;
                    }
                }
            }

			itemSpawnCount[3] += 1;
			currentCashSpawnCharges -= 1;
            gameMatrix[x, y].code = GameObjectCode.CollectableRandom;

            Vector3 position = new Vector3(x, 0f, y);

            GameObject spawnEffect = Instantiate(PrefabList.instance.GetEffect(4), position, Quaternion.identity);
            Destroy(spawnEffect, 1f);
            gameMatrix[x, y].gameObject = Instantiate(PrefabList.instance.GetCollectableRandom(), position, Quaternion.Euler(0f, Random.Range(0, 359), 0f));
        }

        /// <summary>
        /// Spawns consumable index 0 (ice), 1 (lightning) or 2 (bomb) on a free cell and uses one
        /// object charge. Returns without using a charge when the prefab list holds no consumables.
        /// </summary>
        private void SpawnConsumable(int index)
        {
            if (PrefabList.instance.consumableList.objectList.Count <= 0)
            {
                return;
            }

            int i = Random.Range(1, maxX);
            int j = Random.Range(1, maxY);
            int k = 0;

            while ((k <= 100) && ((gameMatrix[i, j].code != GameObjectCode.Empty) || CheckSnakePosition(i, j)))
            {
                k += 1;
                i += 1;

                if ((i >= maxX))
                {
                    i = 1;
                    j += 1;

                    if ((j >= maxY))
                    {
                        j = 1;
                    }
                }
            }

            currentObjectSpawnCharges -= 1;

            GameObject spawnEffect = Instantiate(PrefabList.instance.GetEffect(4),
                new Vector3(i, 0f, j), Quaternion.identity);
            Destroy(spawnEffect, 1f);

            switch (index)
            {
                // Lightning expires after autoDestroyPowerUpTime and carries an arrow effect as a
                // child, so the arrow goes when it does.
                case 1:
                    gameMatrix[i, j].code = GameObjectCode.Lightning;
                    gameMatrix[i, j].gameObject = Instantiate(PrefabList.instance.GetConsumable(index),
                        new Vector3(i, 0f, j), Quaternion.identity);
                    StartCoroutine(AutoDestroy(i, j, autoDestroyPowerUpTime));
					itemSpawnCount[0] += 1;

					//Add relative effect
					GameObject arrow = Instantiate(PrefabList.instance.GetEffect(5),
                        new Vector3(i, 0f, j) + Vector3.up * 1.5f, Quaternion.identity);
                    arrow.transform.parent = gameMatrix[i, j].gameObject.transform;
					break;
                // Bombs have no AutoDestroy timer; they get their explosionTime and Update polls
                // their exploded flag. x and y let OnBombExplosion find the cell. Rotation is 0°
                // or 90°.
                case 2: //BOMBA
                    gameMatrix[i, j].code = GameObjectCode.Bomb;
                    gameMatrix[i, j].gameObject = Instantiate(PrefabList.instance.GetConsumable(index),
                        new Vector3(i, 0f, j), Quaternion.Euler(0f, 90f * Random.Range(0, 2), 0f));
                    BombController bomb = gameMatrix[i, j].gameObject.GetComponent<BombController>();
                    bomb.x = i;
                    bomb.y = j;
                    bomb.explosionTime = bombExplosionTime;
                    _bombList.Add(bomb);
                    break;
                // Ice mirrors lightning: timed removal and an arrow child.
                case 0: //HIELO
                    gameMatrix[i, j].code = GameObjectCode.Ice;
                    gameMatrix[i, j].gameObject = Instantiate(PrefabList.instance.GetConsumable(index),
                        new Vector3(i, 0f, j), Quaternion.Euler(0f, Random.Range(0, 359), 0f));
                    StartCoroutine(AutoDestroy(i, j, autoDestroyPowerUpTime));
					itemSpawnCount[1] += 1;
					//Add relative effect
					GameObject iceArrow = Instantiate(PrefabList.instance.GetEffect(5),
                        new Vector3(i, 0f, j) + Vector3.up * 1.5f, Quaternion.identity);
                    iceArrow.transform.parent = gameMatrix[i, j].gameObject.transform;
					break;
            }

        }

        /// <summary>
        /// Lets the current step's movement run for the given scaled time (half a step where the
        /// tutorial calls it) before freezing time, then runs the callback while frozen.
        /// </summary>
        private IEnumerator SetTimeScaleZero(float time, Action callback)
        {
            float elapsed = 0f;

            while (elapsed < time)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }

            Time.timeScale = 0f;

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Parameterless form so Invoke(nameof(SetTimeScaleZero)) can call it.
        /// </summary>
        private void SetTimeScaleZero()
        {
            Time.timeScale = 0f;
        }

        /// <summary>
        /// Every consumableSpawnTime seconds, spends a charge on a consumable picked by weight. The
        /// loop ends once the round is over or dying, checking that only after each wait. During
        /// the tutorial it keeps waiting but doesn't spawn.
        /// </summary>
        private IEnumerator SpawnConsumablesRoutine()
        {
            float auxSum = iceSpawnChance + lightningSpawnChance + bombSpawnChance;
            auxSum = 1f / auxSum;
            // Cumulative thresholds: with weights ice 0.3, lightning 0.2 and bomb 0.5 the sum is
            // 1, so draws up to 0.3 give ice, up to 0.5 lightning, and above that bomb.
            float iceSpawnValue = iceSpawnChance / (iceSpawnChance + lightningSpawnChance + bombSpawnChance);
            float lightningSpawnValue = iceSpawnValue + lightningSpawnChance / (iceSpawnChance + lightningSpawnChance + bombSpawnChance);

            while (!_gameOver && !_suiciding)
            {
                // The wait comes first, so no consumable appears in the first consumableSpawnTime
                // seconds of a round.
                yield return new WaitForSeconds(consumableSpawnTime);

                // State is checked again after the wait because the round may have ended or the
                // tutorial may still be running.
                if (currentObjectSpawnCharges >= 1f && !_gameOver && !_suiciding && !_tutorialMode)
                {
                    float randomValue;

                    // While the snake is still in the slower half of its speed range (moveRate ≥
                    // 0.2 s with the default start 0.3 and min 0.1), the draw starts just above
                    // the ice threshold, so ice, which slows the snake, only appears once the
                    // snake is fast.
                    if (moveRate >= (startMoveRate - ((startMoveRate - minMoveRate) / 2)))
                    {
                        randomValue = Random.Range(iceSpawnValue + 0.01f, 1f);
                    }
                    else
                    {
                        randomValue = Random.value;
                    }

                    int consumableIndex;

                    if (randomValue <= iceSpawnValue)
                    {
                        consumableIndex = 0; //ice
                    }
                    else
                    {
                        if (randomValue <= lightningSpawnValue)
                        {
                            consumableIndex = 1; //lightning
                        }
                        else
                        {
                            consumableIndex = 2; //bomb
                        }
                    }

                    SpawnConsumable(consumableIndex);
                }
            }
        }

        /// <summary>
        /// Every ticketSpawnRate seconds, with probability ticketSpawnChance, spawns a moving
        /// ticket if a cash charge is stored and no ticket is on the board.
        /// </summary>
        private IEnumerator SpawnCashRoutine()
        {
            while (!_gameOver && !_suiciding)
            {
				// No ticket appears in the first ticketSpawnRate seconds of a round; charges
				// earned before then are kept.
				yield return new WaitForSeconds(ticketSpawnRate);
                if (currentCashSpawnCharges >= 1f && !_gameOver && !_suiciding && !_tutorialMode && Random.value < ticketSpawnChance 
                    && _movingCashPos == null)
                {
                    SpawnMovingTicket();
                }
            }
		}

        /// <summary>
        /// After the delay, MoveTicket lets the ticket run across the Limit border and fall off.
        /// </summary>
        private IEnumerator SuicideCash(float timeSeconds)
        {
            yield return new WaitForSeconds(timeSeconds);
            _movingCashCanSuicide = true;
        }

        /// <summary>
        /// Captures the object on the cell at the start and, after the wait, clears the cell only
        /// if that same object is still there. If the item was picked up and another item now sits
        /// on the cell, the newer one is left alone.
        /// </summary>
        private IEnumerator AutoDestroy(int x, int y, float timeSeconds)
        {
            GameObject toDestroy = gameMatrix[x, y].gameObject;
            yield return new WaitForSeconds(timeSeconds);

            if (gameMatrix[x, y].gameObject != null && gameMatrix[x, y].gameObject == toDestroy)
            {
                Destroy(toDestroy);
                gameMatrix[x, y].code = GameObjectCode.Empty;
                GameObject despawnEffect = Instantiate(PrefabList.instance.GetEffect(4), new Vector3(x, 0f, y),
                    Quaternion.identity);
                Destroy(despawnEffect, 1f);
            }
        }

        /// <summary>
        /// Counts unscaled time, so it ends on schedule whatever the time scale. Outside the
        /// tutorial a snake with no direction chosen by then is sent Down.
        /// </summary>
        private IEnumerator WaitForInitialize(float timeSeconds)
        {
            float elapsed = 0f;

            while (elapsed < timeSeconds)
            {
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }

            if (_nextDirection == Direction.None && !_tutorialMode)
                _nextDirection = Direction.Down;

            // From here Update steps the snake; the first step fires at once because InitGame
            // filled currentTime.
            _initializing = false;
        }

        private IEnumerator AnimateIceTimeScale(float time)
        {
            Time.timeScale = 0f;

            float elapsed = 0f;

            while (elapsed <= time)
            {
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }

            if (GameStateManager.instance.state == GameState.InGame)
                Time.timeScale = 1f;
        }

        /// <summary>
        /// Tints the snake's meshes ice-blue and fades them back to white over the duration,
        /// refreshing colors every 0.2 s rather than every frame. Renderers are gathered once at
        /// the start, so nodes added during the effect keep their color. Snow effects go on at most
        /// six nodes and are removed after 8 s. The loop stops early on game over or while dying.
        /// </summary>
        private IEnumerator AnimateIceEffect(float duration)
        {
            float percent = 0f;
            float elapsedTime = 0f, elapsedStep = 0f;
            List<MeshRenderer> affectedRenders = new List<MeshRenderer>();
            Color iceColor = new Color(0.4f, 1f, 1f, 1f);
            var snowEffectCount = 0;

            foreach (var node in _theSnake.GetNodes())
            {
                affectedRenders.AddRange(node.characterController.meshRenderer);

                if (snowEffectCount < 6)
                {
                    GameObject snowEffect = Instantiate(PrefabList.instance.GetEffect(3));
                    snowEffect.transform.parent = node.gameObject.transform;
                    snowEffect.transform.localPosition = Vector3.zero;
                    Destroy(snowEffect, 8f);

                    snowEffectCount++;
                }
            }

            while (percent < 1f && !_gameOver && !_suiciding)
            {
                // percent runs from 0 to 1 over the duration; Lerp yields iceColor at 0 and white
                // at 1.
                percent = elapsedTime / duration;

                if (elapsedStep >= 0.2f)
                {
                    foreach (var mesh in affectedRenders)
                    {
                        if (mesh != null)
                            mesh.material.color = Color.Lerp(iceColor, Color.white, percent);
                    }

                    elapsedStep = 0f;
                }

                yield return null;
                elapsedStep += Time.deltaTime;
                elapsedTime += Time.deltaTime;
            }

            affectedRenders.Clear();
        }

        /// <summary>
        /// Resolves whatever the head's cell holds after a move. MoveSnake calls it right after
        /// Snake.Move, so _theSnake.position is already the new head cell. Each case clears the
        /// grid cell: food grows the snake, collectables and tickets count toward prizes, lightning
        /// cuts the tail, ice slows the snake. A Bomb cell has no case, so the head passes over it.
        /// </summary>
        private void CheckConsumable()
        {
            switch (gameMatrix[_theSnake.position.x, _theSnake.position.y].code)
            {
                case GameObjectCode.Food:
                    m_points++;

                    if (OnCharacterUpdated != null)
                    {
                        OnCharacterUpdated(m_points);
                    }

                    // Through the property, so OnCoinsUpdated fires with the new total.
                    coins += m_coinsNumberByFood;
                    GameObject prefab = gameMatrix[_theSnake.position.x, _theSnake.position.y].gameObject;
                    // Speeds up by moveIncrement weighted by speedCurve at m_points / 100, clamped
                    // to minMoveRate..startMoveRate. Example: moveRate 0.255, moveIncrement 0.1
                    // and a curve value of 0.2 give 0.235 s per step.
                    moveRate = Mathf.Clamp(moveRate - moveIncrement * speedCurve.Evaluate(m_points / 100f), minMoveRate,
                        startMoveRate);
                    // The food object becomes the new node; it gets a Follower and bounces toward
                    // the tail, and UpdateGraphics marks it initialized once it reaches its cell.
                    Snake.SnakeNode node = _theSnake.Grow(prefab);
                    node.characterController.follower = prefab.AddComponent<Follower>();
                    node.characterController.follower._animationCurve = _animationCurve;
                    node.characterController.follower.StartBounce();
                    node.characterController.PlayGrabbed();
                    prefab.GetComponent<SoundList>().PlaySelected();
                    // The grid entry is released without destroying the object, which now belongs
                    // to the snake.
                    gameMatrix[_theSnake.position.x, _theSnake.position.y].gameObject = null;
                    gameMatrix[_theSnake.position.x, _theSnake.position.y].code = GameObjectCode.Empty;
                    // New guide with no position yet; UpdateGraphics places it on its node.
                    _guideList.Add(Instantiate(guidePrefab).GetComponent<SpriteRenderer>());

                    // In the tutorial the first food calls AdvanceTutorial(10); later, reaching
                    // five nodes calls AdvanceTutorial(12) and six nodes AdvanceTutorial(13),
                    // which ends the tutorial. Charges are only earned outside it.
                    if (_tutorialMode)
                    {
                        if (_tutorialPhase < 10)
                        {
                            AdvanceTutorial(10);
                        }
                        else
                        {
                            if (_theSnake.NodeCount == 5)
                            {
                                AdvanceTutorial(12);
                            }
                            else if (_theSnake.NodeCount == 6)
                            {
                                AdvanceTutorial(13);
                            }
                        }
                    }
                    else
                    {
                        currentCashSpawnCharges += ticketChargesPerCollection;
                        currentObjectSpawnCharges += objectChargesPerCollection;
                    }

                    // A collectable spawns when m_points is a multiple of
                    // intervalSpawnCollectableToFood and the roll is within
                    // m_collectableSpawnChange; the food then follows two seconds later and the
                    // hint arrow is removed meanwhile. Example: interval 3 and chance 1 give a
                    // collectable after foods 3, 6 and 9.
                    float randSpawnChance = UnityEngine.Random.Range(0f, 1f);
                    int normalizedPoints = m_points % intervalSpawnCollectableToFood;

                    if (!_initializing && normalizedPoints == 0 && randSpawnChance <= m_collectableSpawnChange)
                    {
                        SpawnCollectable();

                        if ((bool)(_charArrowGuide))
                            Destroy(_charArrowGuide);

                        // Invoke runs on scaled time, so a tutorial freeze delays this food too.
                        Invoke(nameof(SpawnFood), 2f);
                    }
                    else
                    {
                        SpawnFood();
                    }

                    break;
                case GameObjectCode.CollectableRandom:
                    gameMatrix[_theSnake.position.x, _theSnake.position.y].code = GameObjectCode.Empty;
                    var go = gameMatrix[_theSnake.position.x, _theSnake.position.y].gameObject;
                    // Looks up the tally by the type on the CollectableRandom component, then
                    // reports the new total.
                    var category = m_collectableGrabbed.Find(x => x.collectableType == go.GetComponent<CollectableRandom>().collectableType);
                    category.quantity += 1;

                    if (OnCollectableUpdated != null)
                    {
                        OnCollectableUpdated(category.collectableType, category.quantity);
                    }

                    Destroy(go);
                    SoundManager.instance.PlayUI(Random.Range(3, 5));
                    itemGrabbedCount[3] += 1;
                    break;
                // Catching the ticket clears _movingCashPos so SpawnCashRoutine can place another.
                // The catch is counted in two places: itemGrabbedCount[2] becomes PrizeTicket
                // stock in GivePrizes, and the ticketRandom tally is reported in the
                // snake_finalized event.
                case GameObjectCode.MovingTicket:
                    gameMatrix[_theSnake.position.x, _theSnake.position.y].code = GameObjectCode.Empty;
                    _movingCashPos = null;
                    prefab = gameMatrix[_theSnake.position.x, _theSnake.position.y].gameObject;
                    gameMatrix[_theSnake.position.x, _theSnake.position.y].gameObject = null;
                    Destroy(prefab);
                    SoundManager.instance.PlayUI(Random.Range(3, 5));
                    itemGrabbedCount[2] += 1;
                    m_collectableGrabbed.Find(x => x.collectableType == CollectableType.ticketRandom).quantity += 1;
                    break;
                case GameObjectCode.Lightning:
                    gameMatrix[_theSnake.position.x, _theSnake.position.y].code = GameObjectCode.Empty;
                    prefab = gameMatrix[_theSnake.position.x, _theSnake.position.y].gameObject;
                    Destroy(prefab, 0.15f);

                    // Lightning costs the last node. When the snake has one node or fewer, the
                    // round also ends, with SetGameOver one second later.
                    if (_theSnake.NodeCount <= 1)
                    {
                        _gameOver = true;

                        if ((bool)_charArrowGuide)
                            Destroy(_charArrowGuide);

                        GameStateManager.instance.ChangeGameState(GameState.PreGameOver);
                        Invoke(nameof(SetGameOver), 1f);
                       
                    }

                    // NodeCount − 1 is the tail; deleting from the end leaves the other indices
                    // unchanged. The node turns grey and plays its coin and effect animations
                    // before it is removed.
                    CharacterController theChar = _theSnake.GetNode(_theSnake.NodeCount - 1).characterController;
                    prefab = theChar.gameObject;
                    theChar.Dead();
                    Destroy(theChar.follower);
                    theChar.SetMaterialColor(Color.grey);
                    Destroy(theChar.gameObject, 1f);
                    GameObject lightning = Instantiate(PrefabList.instance.GetEffect(1), prefab.transform.position,
                        prefab.transform.rotation);
                    _toDestroy.Add(lightning);
                    SoundManager.instance.PlayLightning();
                    Camera.main.GetComponent<CameraShaker>().ShakeCamera(0.25f, 0.35f, 25f);
                    GameObject teToEffect = Instantiate(PrefabList.instance.GetEffect(6), prefab.transform.position, Quaternion.identity);
                    teToEffect.GetComponent<TextFadeEffect>().ShowText("$1", 1f, 2f, Vector3.up * 2f, true);
                    GameObject luca = Instantiate(PrefabList.instance.GetCoin(1), prefab.transform.position,
                        Quaternion.Euler(0f, UnityEngine.Random.value * 360, 0f));
                    luca.GetComponent<MoveAndGiveCash>().VuelaFelizHijoMio(new Vector3(-3.37f, 9.5f, 5.4f), UnityEngine.Random.Range(0.5f, 1.5f), 0.5f, 1);
                    _theSnake.DeleteNode(_theSnake.NodeCount - 1);
                    _lightningKills++;
                    itemGrabbedCount[0] += 1;
                    break;
                // Ice slows the snake by three increments (0.3 s with defaults), still capped at
                // startMoveRate, and restarts the tint rather than running a second one.
                case GameObjectCode.Ice:
                    gameMatrix[_theSnake.position.x, _theSnake.position.y].code = GameObjectCode.Empty;
                    prefab = gameMatrix[_theSnake.position.x, _theSnake.position.y].gameObject;
                    Destroy(prefab, 0.15f);
                    SoundManager.instance.PlayIce();

                    if (iceRoutine != null)
                        StopCoroutine(iceRoutine);

                    iceRoutine = StartCoroutine(AnimateIceEffect(3f));
                    moveRate = Mathf.Clamp(moveRate + moveIncrement * 3, minMoveRate, startMoveRate);
                    itemGrabbedCount[1] += 1;
                    break;
            }
        }

        /// <summary>
        /// Whether the ticket could step from (x, y) in the given direction: the target must not be
        /// an Obstacle or an initialized snake node, and not a Limit until _movingCashCanSuicide is
        /// set. Food, bombs and other items don't count as blocking here.
        /// </summary>
        private bool CheckTicketMovementPossible(int x, int y, Direction direction)
        {
            int _x = x;
            int _y = y;

            switch (direction)
            {
                case Direction.Right:
                    _x += 1;
                    break;
                case Direction.Left:
                    _x -= 1;
                    break;
                case Direction.Up:
                    _y += 1;
                    break;
                case Direction.Down:
                    _y -= 1;
                    break;
            }

            _x = Mathf.Clamp(_x, 0, maxX);
            _y = Mathf.Clamp(_y, 0, maxY);

            if ((gameMatrix[_x, _y].code == GameObjectCode.Limit && !_movingCashCanSuicide) ||
                gameMatrix[_x, _y].code == GameObjectCode.Obstacle || CheckSnakePosition(_x, _y))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses the ticket's next direction. When the head is within one cell on either axis
        /// (|dx| &lt; 2 or |dy| &lt; 2, with dx and dy as ticket minus head), the ticket moves
        /// away, preferring one axis and falling back to the other if blocked; otherwise it picks a
        /// random direction.
        /// </summary>
        private void ChangeMovingTicketDirection()
        {
            int relativeX = _movingCashPos.x - _theSnake.position.x;
            int relativeY = _movingCashPos.y - _theSnake.position.y;

            if (Mathf.Abs(relativeX) < 2 || Mathf.Abs(relativeY) < 2)
            {
                int _x = _movingCashPos.x;
                int _y = _movingCashPos.y;

                // Example: ticket (9, 5), head (5, 4) gives dx 4 and dy 1, so dx > dy and dy > 0;
                // the ticket tries Up, away from the head on y, and if blocked goes Right, away on
                // x. With dy 0 it heads toward the middle row: Down above row 7, Up otherwise.
                if (relativeX > relativeY)
                {
                    if (relativeY > 0)
                    {
                        if (CheckTicketMovementPossible(_x, _y, Direction.Up))
                        {
                            _movingCashDirection = Direction.Up;
                        }
                        else
                        {
                            if (relativeX > 0)
                            {
                                _movingCashDirection = Direction.Right;
                            }
                            else if (relativeX < 0)
                            {
                                _movingCashDirection = Direction.Left;
                            }
                            else if (_movingCashPos.x > maxX / 2)
                            {
                                _movingCashDirection = Direction.Left;
                            }
                            else
                            {
                                _movingCashDirection = Direction.Right;
                            }
                        }
                    }
                    else if (relativeY < 0)
                    {
                        if (CheckTicketMovementPossible(_x, _y, Direction.Down))
                        {
                            _movingCashDirection = Direction.Down;
                        }
                        else
                        {
                            if (relativeX > 0)
                            {
                                _movingCashDirection = Direction.Right;
                            }
                            else if (relativeX < 0)
                            {
                                _movingCashDirection = Direction.Left;
                            }
                            else if (_movingCashPos.x > maxX / 2)
                            {
                                _movingCashDirection = Direction.Left;
                            }
                            else
                            {
                                _movingCashDirection = Direction.Right;
                            }
                        }
                    }
                    else
                    {
                        if (_movingCashPos.y > maxY / 2)
                        {
                            _movingCashDirection = Direction.Down;
                        }
                        else
                        {
                            _movingCashDirection = Direction.Up;
                        }
                    }
                }
                else if (relativeX > 0)
                {
                    if (CheckTicketMovementPossible(_x, _y, Direction.Right))
                    {
                        _movingCashDirection = Direction.Right;
                    }
                    else
                    {
                        if (relativeY > 0)
                        {
                            _movingCashDirection = Direction.Up;
                        }
                        else if (relativeY < 0)
                        {
                            _movingCashDirection = Direction.Down;
                        }
                        else if (_movingCashPos.y > maxY / 2)
                        {
                            _movingCashDirection = Direction.Down;
                        }
                        else
                        {
                            _movingCashDirection = Direction.Up;
                        }
                    }
                }
                else if (relativeX < 0)
                {
                    if (CheckTicketMovementPossible(_x, _y, Direction.Left))
                    {
                        _movingCashDirection = Direction.Left;
                    }
                    else
                    {
                        if (relativeY > 0)
                        {
                            _movingCashDirection = Direction.Up;
                        }
                        else if (relativeY < 0)
                        {
                            _movingCashDirection = Direction.Down;
                        }
                        else if (_movingCashPos.y > maxY / 2)
                        {
                            _movingCashDirection = Direction.Down;
                        }
                        else
                        {
                            _movingCashDirection = Direction.Up;
                        }
                    }
                }
                else
                {
                    // Same column as the head: move sideways toward the middle column, Left when
                    // right of column 7.
                    if (_movingCashPos.x > maxX / 2)
                    {
                        _movingCashDirection = Direction.Left;
                    }
                    else
                    {
                        _movingCashDirection = Direction.Right;
                    }
                }
            }
            else
            {
                // Random.Range(1, 5) gives 1..4, one value per direction.
                switch (Random.Range(1, 5))
                {
                    case 1:
                        _movingCashDirection = Direction.Up;
                        break;
                    case 2:
                        _movingCashDirection = Direction.Down;
                        break;
                    case 3:
                        _movingCashDirection = Direction.Left;
                        break;
                    case 4:
                        _movingCashDirection = Direction.Right;
                        break;
                }
            }
        }

        /// <summary>
        /// Steps the ticket once; UpdateGraphics calls it on each snake step, so it moves at the
        /// snake's pace. It only moves into an Empty cell with no initialized node. Otherwise, if
        /// the target is the border and the ticket is armed, it is handed to physics, flung off the
        /// edge and destroyed five seconds later; in any other case it stays put this step.
        /// </summary>
        private void MoveTicket()
        {
            if (_movingCashPos == null || gameMatrix[_movingCashPos.x, _movingCashPos.y].gameObject == null)
            {
                return;
            }

            // The direction is chosen again every step, so the ticket reacts to the head's latest
            // position.
            ChangeMovingTicketDirection();
            int _x = _movingCashPos.x;
            int _y = _movingCashPos.y;

            switch (_movingCashDirection)
            {
                case Direction.Right:
                    _x += 1;
                    break;
                case Direction.Left:
                    _x -= 1;
                    break;
                case Direction.Up:
                    _y += 1;
                    break;
                case Direction.Down:
                    _y -= 1;
                    break;
            }

            _x = Mathf.Clamp(_x, 0, maxX);
            _y = Mathf.Clamp(_y, 0, maxY);

            // Code and object move together to the new cell before the animation starts.
            if (gameMatrix[_x, _y].code == GameObjectCode.Empty && CheckSnakePosition(_x, _y) == false)
            {
                gameMatrix[_movingCashPos.x, _movingCashPos.y].code = GameObjectCode.Empty;
                gameMatrix[_x, _y].gameObject = gameMatrix[_movingCashPos.x, _movingCashPos.y].gameObject;
                gameMatrix[_movingCashPos.x, _movingCashPos.y].gameObject = null;
                gameMatrix[_x, _y].code = GameObjectCode.MovingTicket;
                _movingCashPos.x = _x;
                _movingCashPos.y = _y;
                // Animates over one step's time so it keeps pace with the snake.
                gameMatrix[_x, _y].gameObject.GetComponent<Follower>().Move(new Vector3(_x, 0f, _y), moveRate);
            }
            else if (gameMatrix[_x, _y].code == GameObjectCode.Limit && _movingCashCanSuicide)
            {
                gameMatrix[_movingCashPos.x, _movingCashPos.y].code = GameObjectCode.Empty;
                GameObject prefab = gameMatrix[_movingCashPos.x, _movingCashPos.y].gameObject;
                // Follower and Animator are removed so only the rigidbody moves the ticket while
                // it falls.
                Destroy(prefab.GetComponent<Follower>());
                Destroy(prefab.GetComponent<Animator>());
                Destroy(prefab, 5f);

                if (_movingCashDirection == Direction.Left)
                {
                    prefab.transform.forward = Vector3.left;
                }
                else if (_movingCashDirection == Direction.Right)
                {
                    prefab.transform.forward = Vector3.right;
                }
                else if (_movingCashDirection == Direction.Up)
                {
                    prefab.transform.forward = Vector3.forward;
                }
                else if (_movingCashDirection == Direction.Down)
                {
                    prefab.transform.forward = Vector3.back;
                }

                Rigidbody rb = prefab.GetComponent<Rigidbody>();
                rb.isKinematic = false;
                rb.constraints = RigidbodyConstraints.None;
                rb.angularVelocity = prefab.transform.right * Random.Range(45f, 180f) +
                                     prefab.transform.up * Random.Range(-45f, 45f) +
                                     prefab.transform.forward * Random.Range(-45f, 45f);
                // Leaves at one cell per moveRate seconds, the pace it was moving at.
                rb.velocity = prefab.transform.forward * (1f / moveRate);

                // Clearing the position lets SpawnCashRoutine place a new ticket.
                _movingCashPos = null;
                SoundManager.instance.PlayFall();
            }
        }

        /// <summary>
        /// True if an initialized node occupies (x, y). Nodes still travelling to join the tail
        /// don't count, so spawners may place items on their cells.
        /// </summary>
        private bool CheckSnakePosition(int x, int y)
        {
            foreach (var node in _theSnake.GetNodes())
            {
                if (node.initialized && node.position.x == x && node.position.y == y)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// One step of the head: computes the target cell and, if CanMove allows it, moves the
        /// snake, resolves the cell's contents and refreshes visuals in that order. CheckConsumable
        /// must follow Snake.Move because it reads the new head cell, and UpdateGraphics comes last
        /// so it sees a grown node. A None direction returns without moving.
        /// </summary>
        private void MoveSnake(Direction direction)
        {
            PositionVector nextPosition = new PositionVector(_theSnake.position.x, _theSnake.position.y);

            switch (direction)
            {
                case Direction.Up:
                    nextPosition.y += 1;
                    break;
                case Direction.Down:
                    nextPosition.y -= 1;
                    break;
                case Direction.Left:
                    nextPosition.x -= 1;
                    break;
                case Direction.Right:
                    nextPosition.x += 1;
                    break;
                default:
                    return;
            }

            if (CanMove(nextPosition.x, nextPosition.y))
            {
                _theSnake.Move(direction);
                CheckConsumable();
                UpdateGraphics();

                // Tutorial triggers by position: in phase 5 reaching (7, 3) opens the Left lesson;
                // in phases 6 and 7 reaching x = 4 with y from 1 to 3 opens the Up lesson.
                if (_tutorialMode)
                {
                    if (_tutorialPhase == 5)
                    {
                        if (nextPosition.x == 7 && nextPosition.y == 3)
                        {
                            AdvanceTutorial(6);
                        }
                    }
                    else if (_tutorialPhase == 6)
                    {
                        if (nextPosition.x == 4 && nextPosition.y >= 1 && nextPosition.y <= 3)
                        {
                            AdvanceTutorial(8);
                        }
                    }
                    else if (_tutorialPhase == 7)
                    {
                        if (nextPosition.x == 4 && nextPosition.y >= 1 && nextPosition.y <= 3)
                        {
                            AdvanceTutorial(8);
                        }
                    }
                }
            }
            else
            {
                // Freezing the obstacle's rigidbody keeps it from moving or rotating when the head
                // hits it.
                if (gameMatrix[nextPosition.x, nextPosition.y].code == GameObjectCode.Obstacle)
                {
                    gameMatrix[nextPosition.x, nextPosition.y].gameObject.GetComponent<Rigidbody>().constraints =
                        RigidbodyConstraints.FreezeAll;

                    _deathCause = 1;
                }
                else
                {
                    if (gameMatrix[nextPosition.x, nextPosition.y].code == GameObjectCode.Limit)
                    {
                        _deathCause = 0;
                    }
                    else
                    {
                        _deathCause = 3;
                    }
                }

                // In the tutorial a crash doesn't end the round: the snake stops with its
                // directions cleared, phase 6 shows the falling lesson and phase 10 the recovery
                // prompt.
                if (_tutorialMode)
                {
                    _nextDirection = Direction.None;
                    _queuedDirection = Direction.None;

                    if (_tutorialPhase == 6)
                    {
                        AdvanceTutorial(7);
                    }
                    else if (_tutorialPhase == 10)
                    {
                        AdvanceTutorial(11);
                    }
                }
                else
                {
                    // Remove the head now and mark the snake as dying; Update keeps calling
                    // Suicide on each step until no node is left. Falling off the border (cause 0)
                    // also zooms the camera.
                    Suicide();

                    if ((bool)_charArrowGuide)
                        Destroy(_charArrowGuide);

                    _suiciding = true;
                    // PreGameOver also enables Update's hold-to-speed-up while the snake falls
                    // apart.
                    GameStateManager.instance.ChangeGameState(GameState.PreGameOver);

                    if (_deathCause == 0)
                    {
                        Camera.main.GetComponent<CameraAnimator>().ZoomSize(11f, 2f);
                    }
                }
            }
        }

        private IEnumerator WaitAndInvoke(float time, Action method)
        {
            yield return new WaitForSeconds(time);

            if (method != null)
                method();
        }

        /// <summary>
        /// A cell is enterable unless it is a Limit or Obstacle, or holds an initialized node
        /// within the checked index range, which is 0 to NodeCount − UninitializedNodeCount − 2.
        /// Example: 5 nodes with 1 uninitialized checks indices 0 to 2, so the head may move into
        /// the cell held by index 3.
        /// </summary>
        private bool CanMove(int x, int y)
        {
            if (gameMatrix[x, y].code == GameObjectCode.Limit || gameMatrix[x, y].code == GameObjectCode.Obstacle)
                return false;

            for (int i = 0; i < _theSnake.NodeCount - _theSnake.UninitializedNodeCount - 1; i++)
            {
                if (_theSnake.GetNode(i).initialized && _theSnake.GetNode(i).position.x == x &&
                    _theSnake.GetNode(i).position.y == y)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Pushes grid positions to the visuals after a step. The head eases 0.375 units ahead of
        /// its cell in the travel direction, each body node is nudged forward by a share that
        /// shrinks along the body, and the guide sprites are recolored for speed and faded toward
        /// the tail. Uninitialized nodes become initialized once their rounded world position
        /// matches their target cell.
        /// </summary>
        private void UpdateGraphics()
        {
            // Nothing to draw once every node is gone.
            if (_theSnake.NodeCount < 1) return;

            Vector3 newPosition;
            newPosition.x = _theSnake.GetNode(0).position.x;
            newPosition.z = _theSnake.GetNode(0).position.y;
            newPosition.y = 0.0f;

            Quaternion wantedRot;

            switch (_currentDirection)
            {
                case Direction.Up:
                    wantedRot = Quaternion.LookRotation(Vector3.forward);
                    break;
                // None and any other value fall back to facing Down, world −z.
                case Direction.Down:
                default:
                    wantedRot = Quaternion.LookRotation(Vector3.back);
                    break;
                case Direction.Left:
                    wantedRot = Quaternion.LookRotation(Vector3.left);
                    break;
                case Direction.Right:
                    wantedRot = Quaternion.LookRotation(Vector3.right);
                    break;
            }

            switch (_currentDirection)
            {
                case Direction.Up:
                    newPosition.z = _theSnake.GetNode(0).position.y + 0.375f;
                    break;
                case Direction.Down:
                    newPosition.z = _theSnake.GetNode(0).position.y - 0.375f;
                    break;
                case Direction.Left:
                    newPosition.x = _theSnake.GetNode(0).position.x - 0.375f;
                    break;
                case Direction.Right:
                    newPosition.x = _theSnake.GetNode(0).position.x + 0.375f;
                    break;
            }

            // The ticket moves on the same step, before the snake's animations start.
            if (_movingCashPos != null)
                MoveTicket();

            // The head animates toward the offset point with the new facing over one step.
            _theSnake.GetNode(0).characterController.follower.Move(newPosition, wantedRot, moveRate);
            
            for (int i = 1; i < _theSnake.NodeCount; i++)
            {
                Snake.SnakeNode node = _theSnake.GetNode(i);

                if (node.gameObject)
                {
                    newPosition.x = _theSnake.GetNode(i).position.x;
                    newPosition.z = _theSnake.GetNode(i).position.y;
                    newPosition.y = 0.0f;
                    // Forward nudge of 0.35 × (1 − i / NodeCount) along the node's facing. With
                    // four nodes, node 1 moves 0.2625 ahead and node 3 moves 0.0875.
                    newPosition += _theSnake.GetNode(i).gameObject.transform.forward * Mathf.Lerp(0.35f, 0, (float)i / (float)(_theSnake.NodeCount));
                    
                    if (node.initialized == false)
                    {
                        // A joining node counts as arrived when its rounded world x and z equal
                        // those of its target; from then on it stops bouncing and collides like
                        // the rest of the body.
                        if (Mathf.RoundToInt(node.gameObject.transform.position.x) == Mathf.RoundToInt(newPosition.x) && Mathf.RoundToInt(node.gameObject.transform.position.z) == Mathf.RoundToInt(newPosition.z))
                        {
                            node.initialized = true;
                            node.characterController.follower.StopBounce();
                            node.characterController.follower.Move(newPosition, moveRate);
                        }
                    }
                    else
                    {
                        node.characterController.follower.Move(newPosition, moveRate);

                    }
                }
            }

            // The gradient input grows as the snake speeds up: 0 at the starting rate and (0.255 −
            // 0.1) / 0.1 = 1.55 at the fastest with defaults. Alpha then fades from 1 at the head
            // toward 0.25 at the tail.
            Color finalColor = guideColorGradient.Evaluate((startMoveRate * 0.85f - moveRate) / minMoveRate);

            for (int i = 0; i < _guideList.Count; i++)
            {
                _guideList[i].transform.position = new Vector3(_theSnake.GetNode(i).position.x, 0f,
                    _theSnake.GetNode(i).position.y);
                finalColor.a = Mathf.Lerp(1f, 0.25f, i / (float)(_theSnake.NodeCount));
                _guideList[i].color = finalColor;
            }

            // Guides beyond the node count are destroyed from the end after nodes are lost to
            // lightning, bombs or Suicide.
            for (int i = _guideList.Count - 1; i >= _theSnake.NodeCount; i--)
            {
                Destroy(_guideList[i].gameObject);
                _guideList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Relative turn: left from Up is Left, from Left is Down, and so on round the compass;
        /// right turns the other way. None maps to Down in both cases.
        /// </summary>
        private Direction TurnDirection(Direction dir1, bool left)
        {
            switch (dir1)
            {
                case Direction.Left:
                    return left ? Direction.Down : Direction.Up;
                case Direction.Up:
                    return left ? Direction.Left : Direction.Right;
                case Direction.Right:
                    return left ? Direction.Up : Direction.Down;
                case Direction.Down:
                    return left ? Direction.Right : Direction.Left;
                default:
                    return Direction.Down;
            }
        }

        /// <summary>
        /// True unless dir2 reverses dir1: equal or perpendicular directions pass, and a dir1 of
        /// None or any other value allows anything. The tutorial uses it to list directions that
        /// don't turn back.
        /// </summary>
        private bool CheckDirectionPermisive(Direction dir1, Direction dir2)
        {
            if (dir1 == dir2)
            {
                return true;
            }

            switch (dir1)
            {
                case Direction.Left:
                    {
                        if (dir2 == Direction.Up || dir2 == Direction.Down)
                        {
                            return true;
                        }

                        break;
                    }
                case Direction.Up:
                    {
                        if (dir2 == Direction.Left || dir2 == Direction.Right)
                        {
                            return true;
                        }

                        break;
                    }
                case Direction.Right:
                    {
                        if (dir2 == Direction.Up || dir2 == Direction.Down)
                        {
                            return true;
                        }

                        break;
                    }
                case Direction.Down:
                    {
                        if (dir2 == Direction.Left || dir2 == Direction.Right)
                        {
                            return true;
                        }

                        break;
                    }
                default:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Like CheckDirectionPermisive, except an unchanged direction fails too: only
        /// perpendicular turns pass, or any dir2 when dir1 is None. TrySwipe uses it so a press can
        /// neither reverse the snake nor repeat its heading.
        /// </summary>
        private bool CheckDirection(Direction dir1, Direction dir2)
        {
            switch (dir1)
            {
                case Direction.Left:
                    {
                        if (dir2 == Direction.Up || dir2 == Direction.Down)
                        {
                            return true;
                        }

                        break;
                    }
                case Direction.Up:
                    {
                        if (dir2 == Direction.Left || dir2 == Direction.Right)
                        {
                            return true;
                        }

                        break;
                    }
                case Direction.Right:
                    {
                        if (dir2 == Direction.Up || dir2 == Direction.Down)
                        {
                            return true;
                        }

                        break;
                    }
                case Direction.Down:
                    {
                        if (dir2 == Direction.Left || dir2 == Direction.Right)
                        {
                            return true;
                        }

                        break;
                    }
                default:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Knocks the head node off with physics and takes it out of the snake. A fall (cause 0)
        /// plays the fall sound; a crash shakes the camera and plays a hit. Remaining nodes hold
        /// their cells, and any still travelling to join are knocked off too. With no nodes left
        /// the round ends one second later.
        /// </summary>
        private void Suicide()
        {
            if (_theSnake.NodeCount > 0)
            {
                CharacterController character = _theSnake.GetNode(0).characterController;
                GameObject prefab = character.gameObject;
                character.Dead();
                Destroy(character.follower);

                if (_deathCause == 0)
                {
                    SoundManager.instance.PlayFall();
                }
                else
                {
                    Camera.main.GetComponent<CameraShaker>().ShakeCamera(0.5f, 0.15f, 30f);
                    SoundManager.instance.PlayHit();
                }

                // Face the travel direction so the launch velocity carries the node onward.
                if (_currentDirection == Direction.Left)
                {
                    prefab.transform.forward = Vector3.left;
                }
                else if (_currentDirection == Direction.Right)
                {
                    prefab.transform.forward = Vector3.right;
                }
                else if (_currentDirection == Direction.Up)
                {
                    prefab.transform.forward = Vector3.forward;
                }
                else if (_currentDirection == Direction.Down)
                {
                    prefab.transform.forward = Vector3.back;
                }

                Rigidbody rb = character.GetComponent<Rigidbody>();
                rb.isKinematic = false;
                rb.constraints = RigidbodyConstraints.None;
                rb.angularVelocity = prefab.transform.right * Random.Range(45f, 180f) +
                                     prefab.transform.up * Random.Range(-45f, 45f) +
                                     prefab.transform.forward * Random.Range(-45f, 45f);
                // Launched at one cell per moveRate seconds along its facing with a random tumble,
                // then kept in _toDestroy for ClearField.
                rb.velocity = prefab.transform.forward * (1f / moveRate);
                _toDestroy.Add(prefab);
                _theSnake.ShrinkHead();
                _suicideKills++;

                // Walks from the tail so DeleteNode on an uninitialized node doesn't shift indices
                // still to be visited.
                for (int i = _theSnake.NodeCount; i > 0; i--)
                {
                    Snake.SnakeNode node = _theSnake.GetNode(i - 1);
                    Vector3 newPosition;
                    newPosition.x = node.position.x;
                    newPosition.z = node.position.y;
                    newPosition.y = 0f;

                    if (!node.initialized)
                    {
                        CharacterController currentCharacter = _theSnake.GetNode(i - 1).characterController;
                        currentCharacter.Dead();
                        Destroy(currentCharacter.follower);
                        currentCharacter.GetComponent<Rigidbody>().isKinematic = false;
                        currentCharacter.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                        currentCharacter.GetComponent<Rigidbody>().angularVelocity =
                            currentCharacter.transform.right * Random.Range(45f, 180f) +
                            currentCharacter.transform.up * Random.Range(-45f, 45f) +
                            currentCharacter.transform.forward * Random.Range(-45f, 45f);
                        currentCharacter.GetComponent<Rigidbody>().velocity =
                            currentCharacter.transform.forward * (1 / moveRate);
                        _toDestroy.Add(currentCharacter.gameObject);
                        _theSnake.DeleteNode(i - 1);
                    }
                    else
                    {
                        node.characterController.follower.Move(newPosition, moveRate);
                    }
                }
            }
            else
            {
                // Reached when Suicide runs with no nodes, the step after the last one fell.
                _gameOver = true;
                Invoke(nameof(SetGameOver), 1f);
               
            }
        }

        /// <summary>
        /// Ends the round: stops coroutines and pending Invokes, restores the time scale, switches
        /// to GameOver, pays prizes and logs the summary. The game paths reach it through Invoke
        /// one second after the last node is lost or the head is destroyed.
        /// </summary>
        public void SetGameOver()
        {
            // Stopping all coroutines also ends the spawners and any ice tint; CancelInvoke drops
            // delayed SpawnFood calls.
            StopAllCoroutines();
            CancelInvoke();
            // Time may still be doubled from PreGameOver or frozen by a tutorial step.
            Time.timeScale = 1f; ;
            GameStateManager.instance.ChangeGameState(GameState.GameOver);
            Camera.main.GetComponent<CameraAnimator>().ResetCamera();

            if ((bool)(_charArrowGuide))
                Destroy(_charArrowGuide);

            GivePrizes();

            //On Analytics
            if (AnalyticsEventSender.Instance != null)
            {
                // Play time in real seconds minus paused time; for example 95 s elapsed with 15 s
                // paused reports 80.
                float grabTimeSeconds = (Time.realtimeSinceStartup - m_timeStartGame) - m_timeGamePaused;

                var arg = new Dictionary<string, object>()
                {
                    { "tail_length" , points },
                    { "coins" , coins },
                    { "gems" , m_collectableGrabbed.Find(x => x.collectableType == CollectableType.premiumCoin).quantity },
                    { "boards" , m_collectableGrabbed.Find(x => x.collectableType == CollectableType.board).quantity },
                    { "ticket_random" , m_collectableGrabbed.Find(x => x.collectableType == CollectableType.ticketRandom).quantity },
                    { "boxes" , m_collectableGrabbed.Find(x => x.collectableType == CollectableType.pickupBox).quantity },
                    { "times" , (int)grabTimeSeconds }
                };

                AnalyticsEventSender.Instance.LogEvent("snake_finalized", arg);
            }
        }

        /// <summary>
        /// Adds the round's coins and collectables to the inventory: board and pickup box tallies
        /// go to consumable stock, premium coins to currency. The ticketRandom tally has no case
        /// here; moving-ticket catches are paid from itemGrabbedCount[2] as PrizeTicket stock.
        /// Nothing happens without an inventory instance.
        /// </summary>
        public void GivePrizes()
        {
            if (BusInventory.Instance != null)
            {
                BusInventory.Instance.AddCurrencyStock(CurrencyType.virtualCoin, coins);

                for (int i = m_collectableGrabbed.Count - 1; i >= 0; --i)
                {
                    CollectableInfo info = m_collectableGrabbed[i];
                    switch (info.collectableType)
                    {
                        case CollectableType.premiumCoin:
                            BusInventory.Instance.AddCurrencyStock(CurrencyType.premiumCoin, info.quantity);
                            break;
                        case CollectableType.board:
                            BusInventory.Instance.GetConsumableProduct(ConsumableType.Board).stock += info.quantity;
                            break;
                        case CollectableType.pickupBox:
                            BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).stock += info.quantity;
                            break;
                        default:
                            break;
                    }
                }

                BusInventory.Instance.GetConsumableProduct(ConsumableType.PrizeTicket).stock += itemGrabbedCount[2];
            }
        }

        /// <summary>
        /// Pays what was collected so far, then returns to the main menu.
        /// </summary>
        public void LeaveGame()
        {
            GivePrizes();
            GameManager.Instance.MainMenu();
        }

        /// <summary>
        /// Pays what was collected so far, then restarts through GameManager.
        /// </summary>
        public void RestartFromPause()
        {
            GivePrizes();
            GameManager.Instance.RestartGame();
        }

        /// <summary>
        /// Resolves a bomb at (x, y), affecting the 3 by 3 square around it. Nodes inside are
        /// destroyed from the tail forward, each spawning a coin; if the head is among them the
        /// round ends and the rest of the snake is blown away. Other items in the square are
        /// destroyed, food respawns 0.8 s later, and neighbouring bombs are flagged so Update sets
        /// them off on following frames. Nothing happens if the cell no longer holds a bomb.
        /// </summary>
        public void OnBombExplosion(int x, int y)
        {
            if (gameMatrix[x, y].code == GameObjectCode.Bomb)
            {
                gameMatrix[x, y].code = GameObjectCode.Empty;
                GameObject explosion = Instantiate(PrefabList.instance.GetEffect(0), new Vector3(x, 0f, y),
                    Quaternion.identity);
                _toDestroy.Add(explosion);
                GameObject prefab = gameMatrix[x, y].gameObject;
                Destroy(prefab);
                Camera.main.GetComponent<CameraShaker>().ShakeCamera(0.6f, 0.5f, 25f);
                int nodesKilled = 0;

                Snake.SnakeNode node;

                for (int i = _theSnake.NodeCount - 1; i >= 0; i--)
                {
                    node = _theSnake.GetNode(i);

                    // Within one cell on both axes: a bomb at (6, 6) hits nodes from (5, 5) to (7,
                    // 7).
                    if (node.position.x <= x + 1 && node.position.x >= x - 1 && node.position.y <= y + 1 &&
                        node.position.y >= y - 1)
                    {
                        // The head comes last in this downward walk, so tail nodes in range are
                        // already removed when the game-over path starts.
                        if (i == 0)
                        {
                            _gameOver = true;

                            if ((bool)_charArrowGuide)
                                Destroy(_charArrowGuide);

                            GameStateManager.instance.ChangeGameState(GameState.PreGameOver);
                            Invoke(nameof(SetGameOver), 1f);
                          
                        }

                        // The effect faces away from the blast centre.
                        GameObject bombEffect = Instantiate(PrefabList.instance.GetEffect(2), node.gameObject.transform.position, Quaternion.LookRotation(node.gameObject.transform.position - explosion.transform.position));
                        _toDestroy.Add(bombEffect);
                        GameObject auxCoin = Instantiate(PrefabList.instance.GetCoin(1), node.gameObject.transform.position, Quaternion.Euler(0f, UnityEngine.Random.value * 360, 0f));
                        auxCoin.GetComponent<MoveAndGiveCash>().VuelaFelizHijoMio(new Vector3(-3.37f, 9.5f, 5.4f), UnityEngine.Random.Range(0.5f, 1.5f), 0.5f, 1);
                        Destroy(node.gameObject);
                        _theSnake.DeleteNode(i);
                        nodesKilled++;
                        _bombKills++;
                    }
                }

                if (nodesKilled > 0)
                {
                    // Head lost: the survivors get an explosion force of 400 from the bomb's cell
                    // with radius 13 and are kept for cleanup.
                    if (_gameOver)
                    {
                        for (int i = _theSnake.NodeCount - 1; i >= 0; i--)
                        {
                            CharacterController character = _theSnake.GetNode(i).characterController;

                            if (character != null)
                            {
                                character.Dead();
                                Destroy(character.follower);
                                character.GetComponent<Rigidbody>().isKinematic = false;
                                character.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                                character.GetComponent<Rigidbody>().AddExplosionForce(400f, new Vector3(x, 0f, y), 13.0f);
                                _toDestroy.Add(character.gameObject);
                            }
                        }
                    }
                    else
                    {
                        // Head survived: nodes still travelling to join are marked arrived at
                        // once, so collision checks count them from now on.
                        for (int i = _theSnake.NodeCount - 1; i >= 0; i--)
                        {
                            node = _theSnake.GetNode(i);

                            if (node.initialized == false)
                            {
                                node.initialized = true;
                                node.characterController.follower.StopBounce();
                            }
                        }
                    }
                }

                for (int i = x - 1; i <= x + 1; i++)
                {
                    for (int j = y - 1; j <= y + 1; j++)
                    {
                        // Neighbour cells inside the board, excluding the centre, that hold an
                        // item; Empty, Limit and Obstacle cells are left alone.
                        if ((i < maxX && i > 0) && (j < maxY && j > 0) && (i != x || j != y) &&
                            gameMatrix[i, j].code != GameObjectCode.Empty &&
                            gameMatrix[i, j].code != GameObjectCode.Limit &&
                            gameMatrix[i, j].code != GameObjectCode.Obstacle)
                        {
                            if (gameMatrix[i, j].code == GameObjectCode.Food)
                            {
                                Invoke(nameof(SpawnFood), 0.8f);
                            }
                            else if (gameMatrix[i, j].code == GameObjectCode.Bomb)
                            {
                                // A neighbouring bomb keeps its grid code and object; setting
                                // exploded hands it to Update's polling, which chains the blast.
                                gameMatrix[i, j].gameObject.GetComponent<BombController>().exploded = true;
                                continue;
                            }
                            else if (gameMatrix[i, j].code == GameObjectCode.MovingTicket)
                            {
                                // The ticket's object is destroyed below; clearing its position
                                // lets a new ticket spawn.
                                _movingCashPos = null;
                            }

                            Destroy(gameMatrix[i, j].gameObject);
                            gameMatrix[i, j].gameObject = null;
                            gameMatrix[i, j].code = GameObjectCode.Empty;
                            Vector3 pos = new Vector3(i, 0f, j);
                            GameObject bombEffect = Instantiate(PrefabList.instance.GetEffect(2), pos, Quaternion.LookRotation(pos - new Vector3(x, 0f, y)));
                            _toDestroy.Add(bombEffect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a world-space touch into a direction relative to the head. While moving vertically
        /// only the x offset counts, and it must be at least 0.5 units to steer Left or Right;
        /// while moving horizontally the z offset picks Up or Down. A pending turn counts as the
        /// heading. Example: head at x 7 moving Down, touch at x 8.2 steers Right.
        /// </summary>
        private void OnInGameTouch(Vector3 touchPosition)
        {
            if (_gameOver || _suiciding)
                return;

            Vector3 reference = touchPosition - _theSnake.GetNode(0).horizontalPosition;
            reference.y = 0f;

            Direction currDir = (_currentDirection == _nextDirection) ? _currentDirection : _nextDirection;
            switch (currDir)
            {
                case Direction.Up:
                {
                    if (Mathf.Abs(reference.x) >= 0.5f)
                    {
                        if (reference.x >= 0f)
                        {
                            OnSwipe(Direction.Right);
                        }
                        else
                        {
                            OnSwipe(Direction.Left);
                        }
                    }

                    break;
                }

                case Direction.Down:
                {
                    if (Mathf.Abs(reference.x) >= 0.5f)
                    {
                        if (reference.x >= 0f)
                        {
                            OnSwipe(Direction.Right);
                        }
                        else
                        {
                            OnSwipe(Direction.Left);
                        }
                    }

                    break;
                }

                case Direction.Left:
                {
                    if (Mathf.Abs(reference.z) >= 0.5f)
                    {
                        if (reference.z >= 0f)
                        {
                            OnSwipe(Direction.Up);
                        }
                        else
                        {
                            OnSwipe(Direction.Down);
                        }
                    }

                    break;
                }

                case Direction.Right:
                {
                    if (Mathf.Abs(reference.z) >= 0.5f)
                    {
                        if (reference.z >= 0)
                        {
                            OnSwipe(Direction.Up);
                        }
                        else
                        {
                            OnSwipe(Direction.Down);
                        }
                    }

                    break;
                }

                //No direction chosen yet
                case Direction.None:
                {
                    // Before any direction is set, the offset's dominant axis is tried first, then
                    // the other axis if TrySwipe refuses.
                    bool result = false;

                    if (Mathf.Abs(reference.x) > Mathf.Abs(reference.z))
                    {
                        if (reference.x >= 0)
                        {
                            result = TrySwipe(Direction.Right);
                        }
                        else
                        {
                            result = TrySwipe(Direction.Left);
                        }

                        if (result == false)
                        {
                            if (reference.z >= 0)
                            {
                                result = TrySwipe(Direction.Up);
                            }
                            else
                            {
                                result = TrySwipe(Direction.Down);
                            }
                        }
                    }
                    else
                    {
                        if (reference.z >= 0)
                        {
                            result = TrySwipe(Direction.Up);
                        }
                        else
                        {
                            result = TrySwipe(Direction.Down);
                        }

                        if (result == false)
                        {
                            if (reference.x >= 0)
                            {
                                result = TrySwipe(Direction.Right);
                            }
                            else
                            {
                                result = TrySwipe(Direction.Left);
                            }
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Applies a direction command and reports whether it was accepted. In the tutorial it
        /// first filters by phase: 5 takes only Down, 6 and 7 only Left, 8 only Up, 10 anything, 11
        /// to 20 only the directions found open after a crash, and other phases nothing. Before the
        /// round starts outside the tutorial it turns the head in place; during play it sets
        /// _nextDirection, or _queuedDirection when a turn is pending.
        /// </summary>
        public bool TrySwipe(Direction direction)
        {
            bool result = false;

            if (_tutorialMode)
            {
                // During the tutorial's opening countdown every command is refused.
                if (_initializing)
                {
                    return result;
                }
                else
                {
                    if (_tutorialPhase == 5)
                    {
                        // Phase 5 accepts only Down and hides the hint; with control scheme 4 the
                        // on-screen message is hidden too.
                        if (direction == Direction.Down)
                        {
                            _tutorialAnimator.Hide();

                            if (PrefsManager.Instance.GetControl() == 4)
                                GameManager.Instance.HideMessage();
                        }
                        else
                        {
                            return result;
                        }
                    }
                    else
                    {
                        if (_tutorialPhase == 6)
                        {
                            if (direction != Direction.Left)
                            {
                                return result;
                            }
                        }
                        else
                        {
                            if (_tutorialPhase == 7)
                            {
                                if (direction == Direction.Left)
                                {
                                    // Phases 7 and 8 follow a SetTimeScaleZero freeze, so the
                                    // accepted press also resumes time.
                                    Time.timeScale = 1f;
                                    _tutorialAnimator.Hide();
                                }
                                else
                                {
                                    return result;
                                }
                            }
                            else
                            {
                                if (_tutorialPhase == 8)
                                {
                                    if (direction == Direction.Up)
                                    {
                                        Time.timeScale = 1f;
                                        _tutorialAnimator.Hide();
                                    }
                                    else
                                    {
                                        return result;
                                    }
                                }
                                else
                                {
                                    if (_tutorialPhase != 10)
                                    {
                                        // Phases 11 to 20 come from AdvanceTutorial(11): 11 Left,
                                        // 12 Right, 13 Up, 14 Down, 15 Left or Right, 16 Up or
                                        // Down, 17 Up or Left, 18 Left or Down, 19 Up or Right, 20
                                        // Right or Down. An accepted press returns to phase 10,
                                        // resumes time and, with control scheme 4, re-enables pad
                                        // input.
                                        if (_tutorialPhase == 11)
                                        {
                                            if (direction != Direction.Left)
                                            {
                                                return result;
                                            }
                                            else
                                            {
                                                _tutorialPhase = 10;
                                                Time.timeScale = 1f;
                                                // Filling the accumulator makes the snake take its
                                                // next step on the first Update.
                                                currentTime = moveRate;
                                                _tutorialAnimator.Hide();

                                                if (PrefsManager.Instance.GetControl() == 4)
                                                    DPADController.inputEnabled = true;
                                            }
                                        }
                                        else
                                        {
                                            if (_tutorialPhase == 12)
                                            {
                                                if (direction == Direction.Right)
                                                {
                                                    _tutorialPhase = 10;
                                                    Time.timeScale = 1f;
                                                    currentTime = moveRate;
                                                    _tutorialAnimator.Hide();

                                                    if (PrefsManager.Instance.GetControl() == 4)
                                                        DPADController.inputEnabled = true;
                                                }
                                                else
                                                {
                                                    return result;
                                                }
                                            }
                                            else
                                            {
                                                if (_tutorialPhase == 13)
                                                {
                                                    if (direction == Direction.Up)
                                                    {
                                                        _tutorialPhase = 10;
                                                        Time.timeScale = 1f;
                                                        currentTime = moveRate;
                                                        _tutorialAnimator.Hide();

                                                        if (PrefsManager.Instance.GetControl() == 4)
                                                            DPADController.inputEnabled = true;
                                                    }
                                                    else
                                                    {
                                                        return result;
                                                    }
                                                }
                                                else
                                                {
                                                    if (_tutorialPhase == 14)
                                                    {
                                                        if (direction == Direction.Down)
                                                        {
                                                            _tutorialPhase = 10;
                                                            Time.timeScale = 1f;
                                                            currentTime = moveRate;
                                                            _tutorialAnimator.Hide();

                                                            if (PrefsManager.Instance.GetControl() == 4)
                                                                DPADController.inputEnabled = true;
                                                        }
                                                        else
                                                        {
                                                            return result;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (_tutorialPhase == 15)
                                                        {
                                                            if (direction == Direction.Left ||
                                                                direction == Direction.Right)
                                                            {
                                                                _tutorialPhase = 10;
                                                                Time.timeScale = 1f;
                                                                currentTime = moveRate;
                                                                _tutorialAnimator.Hide();

                                                                if (PrefsManager.Instance.GetControl() == 4)
                                                                    DPADController.inputEnabled = true;
                                                            }
                                                            else
                                                            {
                                                                return result;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (_tutorialPhase == 16)
                                                            {
                                                                if (direction == Direction.Up ||
                                                                    direction == Direction.Down)
                                                                {
                                                                    _tutorialPhase = 10;
                                                                    Time.timeScale = 1f;
                                                                    currentTime = moveRate;
                                                                    _tutorialAnimator.Hide();

                                                                    if (PrefsManager.Instance.GetControl() == 4)
                                                                        DPADController.inputEnabled = true;
                                                                }
                                                                else
                                                                {
                                                                    return result;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (_tutorialPhase == 17)
                                                                {
                                                                    if (direction == Direction.Up ||
                                                                        direction == Direction.Left)
                                                                    {
                                                                        _tutorialPhase = 10;
                                                                        Time.timeScale = 1f;
                                                                        currentTime = moveRate;
                                                                        _tutorialAnimator.Hide();

                                                                        if (PrefsManager.Instance.GetControl() == 4)
                                                                            DPADController.inputEnabled = true;
                                                                    }
                                                                    else
                                                                    {
                                                                        return result;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (_tutorialPhase == 18)
                                                                    {
                                                                        if (direction == Direction.Left ||
                                                                            direction == Direction.Down)
                                                                        {
                                                                            _tutorialPhase = 10;
                                                                            Time.timeScale = 1f;
                                                                            currentTime = moveRate;
                                                                            _tutorialAnimator.Hide();

                                                                            if (PrefsManager.Instance.GetControl() ==
                                                                                4)
                                                                                DPADController.inputEnabled = true;
                                                                        }
                                                                        else
                                                                        {
                                                                            return result;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (_tutorialPhase == 19)
                                                                        {
                                                                            if (direction == Direction.Up ||
                                                                                direction == Direction.Right)
                                                                            {
                                                                                _tutorialPhase = 10;
                                                                                Time.timeScale = 1f;
                                                                                currentTime = moveRate;
                                                                                _tutorialAnimator.Hide();

                                                                                if (PrefsManager.Instance
                                                                                        .GetControl() == 4)
                                                                                    DPADController.inputEnabled = true;
                                                                            }
                                                                            else
                                                                            {
                                                                                return result;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (_tutorialPhase == 20)
                                                                            {
                                                                                if (direction == Direction.Right ||
                                                                                    direction == Direction.Down)
                                                                                {
                                                                                    _tutorialPhase = 10;
                                                                                    Time.timeScale = 1f;
                                                                                    currentTime = moveRate;
                                                                                    _tutorialAnimator.Hide();

                                                                                    if (PrefsManager.Instance
                                                                                            .GetControl() == 4)
                                                                                        DPADController
                                                                                            .inputEnabled = true;
                                                                                }
                                                                                else
                                                                                {
                                                                                    return result;
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                return result;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Before the round starts outside the tutorial the head only rotates in place. Up is
            // refused because the starting body lies at y + 1 and y + 2 from the head; relative
            // turns rotate from _nextDirection and are dropped when they would point Up.
            if (_initializing && !_tutorialMode)
            {
                if (direction != Direction.TurnLeft && direction != Direction.TurnRight &&
                    direction != Direction.None && direction != Direction.Up && _nextDirection != direction)
                {
                    _nextDirection = direction;

                    switch (_nextDirection)
                    {
                        case Direction.Up:
                            _theSnake.GetNode(0).characterController.follower.Move(
                                _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.forward), moveRate);
                            break;
                        case Direction.Down:
                            _theSnake.GetNode(0).characterController.follower.Move(
                                _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.back), moveRate);
                            break;
                        case Direction.Left:
                            _theSnake.GetNode(0).characterController.follower.Move(
                                _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.left), moveRate);
                            break;
                        case Direction.Right:
                            _theSnake.GetNode(0).characterController.follower.Move(
                                _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.right), moveRate);
                            break;
                    }

                    SoundManager.instance.PlayTurning();
                    result = true;
                }
                else if (direction == Direction.TurnLeft)
                {
                    // TurnDirection maps None to Down, so a relative turn works before any
                    // direction is set.
                    Direction wantedDirection = TurnDirection(_nextDirection, true);

                    if (wantedDirection != Direction.Up)
                    {
                        _nextDirection = wantedDirection;

                        switch (_nextDirection)
                        {
                            case Direction.Up:
                                _theSnake.GetNode(0).characterController.follower.Move(
                                    _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.forward), moveRate);
                                break;
                            case Direction.Down:
                                _theSnake.GetNode(0).characterController.follower.Move(
                                    _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.back), moveRate);
                                break;
                            case Direction.Left:
                                _theSnake.GetNode(0).characterController.follower.Move(
                                    _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.left), moveRate);
                                break;
                            case Direction.Right:
                                _theSnake.GetNode(0).characterController.follower.Move(
                                    _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.right), moveRate);
                                break;
                        }

                        SoundManager.instance.PlayTurning();
                    }
                }
                else if (direction == Direction.TurnRight)
                {
                    Direction wantedDirection = TurnDirection(_nextDirection, false);

                    if (wantedDirection != Direction.Up)
                    {
                        _nextDirection = wantedDirection;

                        switch (_nextDirection)
                        {
                            case Direction.Up:
                                _theSnake.GetNode(0).characterController.follower.Move(
                                    _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.forward), moveRate);
                                break;
                            case Direction.Down:
                                _theSnake.GetNode(0).characterController.follower.Move(
                                    _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.back), moveRate);
                                break;
                            case Direction.Left:
                                _theSnake.GetNode(0).characterController.follower.Move(
                                    _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.left), moveRate);
                                break;
                            case Direction.Right:
                                _theSnake.GetNode(0).characterController.follower.Move(
                                    _theSnake.GetNode(0).gameObject.transform.position, Quaternion.LookRotation(Vector3.right), moveRate);
                                break;
                        }

                        SoundManager.instance.PlayTurning();
                    }
                }
            }
            else
            {
                // During play an absolute direction must be perpendicular to the heading it
                // replaces. With no turn pending it sets _nextDirection; with one pending it goes
                // to _queuedDirection and is checked against the pending turn, so at most two
                // turns are buffered per step.
                if (direction != Direction.TurnLeft && direction != Direction.TurnRight && direction != Direction.None)
                {
                    if (_currentDirection == _nextDirection)
                    {
                        if (CheckDirection(_currentDirection, direction) && _nextDirection != direction)
                        {
                            SoundManager.instance.PlayTurning();
                            _nextDirection = direction;
                            result = true;
                        }
                    }
                    else
                    {
                        if (CheckDirection(_nextDirection, direction) && _queuedDirection != direction)
                        {
                            SoundManager.instance.PlayTurning();
                            _queuedDirection = direction;
                            result = true;
                        }
                    }
                }
                else if (direction == Direction.TurnLeft)
                {
                    // Relative turns are always accepted, turning from the current heading or from
                    // the pending turn; Update applies them in order.
                    if (_currentDirection == _nextDirection)
                    {
                        _nextDirection = TurnDirection(_currentDirection, true);
                        result = true;
                        SoundManager.instance.PlayTurning();
                    }
                    else
                    {
                        _queuedDirection = TurnDirection(_nextDirection, true);
                        result = true;
                        SoundManager.instance.PlayTurning();
                    }
                }
                else if (direction == Direction.TurnRight)
                {
                    if (_currentDirection == _nextDirection)
                    {
                        _nextDirection = TurnDirection(_currentDirection, false);
                        result = true;
                        SoundManager.instance.PlayTurning();
                    }
                    else
                    {
                        _queuedDirection = TurnDirection(_nextDirection, false);
                        result = true;
                        SoundManager.instance.PlayTurning();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Handler for direction-button, pad and tap events, which don't use the result.
        /// </summary>
        private void OnSwipe(Direction direction)
        {
            TrySwipe(direction);
        }

        /// <summary>
        /// Shows seconds, seconds − 1, down to 0 and then −1, each number lasting 1 / scale seconds
        /// of unscaled time counted only while InGame, so a pause holds the count. It then starts
        /// the nodes' move animations, restores the time scale when asked, and on a fresh tutorial
        /// shows the intro message whose close starts AdvanceTutorial(1).
        /// </summary>
        private IEnumerator CountDownCoroutine(int seconds, float scale, bool setTimeScale)
        {
            float elapsed = 0f;
            int current = seconds;
            Direction prevDirection = _nextDirection;

            while (current >= 0)
            {
                GameManager.Instance.ShowCounterDown(current);
                current--;
                while (elapsed < (1f / scale))
                {
                    if (GameStateManager.instance.state == GameState.InGame)
                    {
                        elapsed += Time.unscaledDeltaTime;
                    }

                    yield return null;
                }

                elapsed = 0f;
            }

            GameManager.Instance.ShowCounterDown(-1);

            for (int i = _theSnake.NodeCount - 1; i >= 0; i--)
            {
                if (i == 0)
                {
                    _theSnake.GetNode(i).characterController.PlayMove(2);
                }
                else
                {
                    _theSnake.GetNode(i).characterController.PlayMove(-1);
                }
            }

            // Only the resume-from-pause countdown passes true; a round's first countdown leaves
            // the time scale as OnGameStateChanged set it.
            if (setTimeScale)
            {
                Time.timeScale = 1f;
            }

            if (_tutorialMode && _tutorialPhase == 0)
            {
                GameManager.Instance.ShowMessage("tutorialMessageIntro", () => { AdvanceTutorial(1); });
                _tutorialAnimator.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Runs the tutorial's scripted steps as chains of camera moves and messages, each
        /// completion callback starting the next step. Arguments 1 to 4 only move the camera and
        /// show messages, 5 to 8 teach the first moves, and 10 to 13 cover free movement, crashes
        /// and the close. The argument is not always the stored phase: 12 keeps _tutorialPhase at
        /// 10 and 13 sets 99.
        /// </summary>
        private void AdvanceTutorial(int phase)
        {
            if (phase == 1)
            {
                // Step 1: focus on the head, put an arrow above it and show a message; closing it
                // removes the arrow and goes on to step 2.
                Camera.main.GetComponent<CameraAnimator>().FocusTarget(_theSnake.GetNode(0).gameObject.transform, 3f,
                    1f, delegate
                    {
                        GameObject arrow = Instantiate(PrefabList.instance.GetEffect(5),
                            _theSnake.GetNode(0).gameObject.transform.position + Vector3.up * 1.5f, Quaternion.identity);
                        GameManager.Instance.ShowMessage("tutorialMessageLeader",
                            delegate
                            {
                                Destroy(arrow);
                                AdvanceTutorial(2);
                            });
                    });
            }
            else
            {
                if (phase == 2)
                {
                    // Steps 2 and 4 return to the game camera before moving on.
                    Camera.main.GetComponent<CameraAnimator>().SetGameCamera(1f, delegate { AdvanceTutorial(3); });
                }
                else
                {
                    if (phase == 3)
                    {
                        // Step 3: focus on the food, point an arrow at it and show the goal
                        // message with the coin reward per food as its parameter.
                        Camera.main.GetComponent<CameraAnimator>().FocusTarget(_foodPosition, 3f, 1f, delegate
                        {
                            GameObject arrow = Instantiate(PrefabList.instance.GetEffect(5),
                                _foodPosition + Vector3.up * 1.5f, Quaternion.identity);
                            GameManager.Instance.ShowMessage("tutorialMessageGoal", delegate
                            {
                                Destroy(arrow);
                                AdvanceTutorial(4);
                            }, 0f, true, m_coinsNumberByFood.ToString());
                        });
                    }
                    else
                    {
                        if (phase == 4)
                        {
                            Camera.main.GetComponent<CameraAnimator>().SetGameCamera(1f,
                                delegate { AdvanceTutorial(5); });
                        }
                        else
                        {
                            if (phase == 5)
                            {
                                // With control scheme 4 only the pad's Down button is enabled and
                                // the hint shows at once; other schemes show a movement message
                                // first and set phase 5 when it closes. Phase 5 is what lets
                                // TrySwipe accept Down.
                                if (PrefsManager.Instance.GetControl() == 4)
                                {
                                    _tutorialAnimator.Show(false, false, false, true);

                                    if (PrefsManager.Instance.GetControl() == 4)
                                    {
                                        DPADController.rightEnabled = false;
                                        DPADController.leftEnabled = false;
                                        DPADController.upEnabled = false;
                                        DPADController.downEnabled = true;
                                        DPADController dpad = FindObjectOfType<DPADController>();

                                        if (dpad != null)
                                            dpad.ResetButtonGraphic();
                                    }

                                    _tutorialPhase = 5;
                                    GameManager.Instance.ShowMessage("tutorialMessageMovementPad", null, -1.75f, false);
                                }
                                else
                                {
                                    GameManager.Instance.ShowMessage("tutorialMessageMovement", delegate
                                    {
                                        _tutorialPhase = 5;
                                        _tutorialAnimator.Show(false, false, false, true);
                                    });
                                }
                            }
                            else
                            {
                                if (phase == 6)
                                {
                                    // Reached from MoveSnake when the head reaches (7, 3); with
                                    // control scheme 4 the pad gets ButtonPressed(Down) and only
                                    // Left is enabled.
                                    if (PrefsManager.Instance.GetControl() == 4)
                                    {
                                        DPADController dpad = FindObjectOfType<DPADController>();

                                        if (dpad != null)
                                            dpad.ButtonPressed(Direction.Down);

                                        DPADController.rightEnabled = false;
                                        DPADController.leftEnabled = true;
                                        DPADController.upEnabled = false;
                                        DPADController.downEnabled = false;
                                    }

                                    _tutorialPhase = 6;
                                }
                                else
                                {
                                    if (phase == 7)
                                    {
                                        // Reached when the head is blocked in phase 6: half a step
                                        // later time freezes, the camera focuses on the head and
                                        // the falling message plays, after which phase 7 asks for
                                        // Left again.
                                        StartCoroutine(SetTimeScaleZero(moveRate * 0.5f, delegate
                                        {
                                            Camera.main.GetComponent<CameraAnimator>().FocusTarget(
                                                _theSnake.GetNode(0).gameObject.transform, 3f, 0.5f, delegate
                                                {
                                                    GameManager.Instance.ShowMessage("tutorialMessageFalling", delegate
                                                    {
                                                        Camera.main.GetComponent<CameraAnimator>().SetGameCamera(1f,
                                                            delegate
                                                            {
                                                                if (PrefsManager.Instance.GetControl() == 4)
                                                                {
                                                                    DPADController dpad = FindObjectOfType<DPADController>();

                                                                    if (dpad != null)
                                                                        dpad.ButtonPressed(Direction.Down);

                                                                    DPADController.rightEnabled = false;
                                                                    DPADController.leftEnabled = true;
                                                                    DPADController.upEnabled = false;
                                                                    DPADController.downEnabled = false;
                                                                }

                                                                _tutorialPhase = 7;
                                                                _tutorialAnimator.Show(true, false, false, false);
                                                            });
                                                    });
                                                });
                                        }));
                                    }
                                    else
                                    {
                                        if (phase == 8)
                                        {
                                            // Reached when the head nears the first food: the Up
                                            // hint shows, and half a step later time freezes with
                                            // phase 8, so only Up resumes it.
                                            _tutorialAnimator.Show(false, false, true, false);
                                            StartCoroutine(SetTimeScaleZero(moveRate * 0.5f, delegate
                                            {
                                                _tutorialPhase = 8;

                                                if (PrefsManager.Instance.GetControl() == 4)
                                                {
                                                    DPADController dpad = FindObjectOfType<DPADController>();

                                                    if (dpad != null)
                                                        dpad.ButtonPressed(Direction.Left);

                                                    DPADController.rightEnabled = false;
                                                    DPADController.leftEnabled = false;
                                                    DPADController.upEnabled = true;
                                                    DPADController.downEnabled = false;
                                                }
                                            }));
                                        }
                                        else
                                        {
                                            if (phase == 10)
                                            {
                                                // Set before the freeze, so TrySwipe already accepts
                                                // any direction while the messages play. After the
                                                // message the pad is fully enabled, the hint arrow
                                                // returns above the food and time resumes.
                                                _tutorialPhase = 10;
                                                StartCoroutine(SetTimeScaleZero(moveRate * 0.5f, delegate
                                                {
                                                    Camera.main.GetComponent<CameraAnimator>().FocusTarget(
                                                        _theSnake.GetNode(0).gameObject.transform, 3.75f, 0.5f,
                                                        delegate
                                                        {
                                                            GameManager.Instance.ShowMessage("tutorialMessageGrabSecond",
                                                                delegate
                                                                {
                                                                    Camera.main.GetComponent<CameraAnimator>()
                                                                        .SetGameCamera(1f, delegate
                                                                        {
                                                                            if (PrefsManager.Instance.GetControl() ==
                                                                                4)
                                                                            {
                                                                                DPADController.rightEnabled = true;
                                                                                DPADController.leftEnabled = true;
                                                                                DPADController.upEnabled = true;
                                                                                DPADController.downEnabled = true;
                                                                            }

                                                                            _charArrowGuide = Instantiate(
                                                                                PrefabList.instance.GetEffect(5),
                                                                                _foodPosition + Vector3.up * 1.5f,
                                                                                Quaternion.identity);
                                                                            Time.timeScale = 1f;
                                                                        });
                                                                });
                                                        });
                                                }));
                                            }
                                            else
                                            {
                                                if (phase == 11)
                                                {
                                                    // Reached when the head is blocked in phase 10.
                                                    // After the freeze a message chosen by _deathCause
                                                    // plays, then each direction is tested for not
                                                    // reversing _previousDirection and for CanMove from
                                                    // the head's cell. The result sets one of phases 11
                                                    // to 20; with no way out the snake dies as in normal
                                                    // play.
                                                    StartCoroutine(SetTimeScaleZero(moveRate * 0.5f, delegate
                                                    {
                                                        string tutoMsg = string.Empty;

                                                        if (_deathCause == 1)
                                                        {
                                                            tutoMsg = "tutorialMessageCrashing";
                                                        }
                                                        else if (_deathCause == 0)
                                                        {
                                                            tutoMsg = "tutorialMessageFalling";
                                                        }
                                                        else if (_deathCause == 3)
                                                        {
                                                            tutoMsg = "tutorialMessageCrashingSelf";
                                                        }

                                                        Camera.main.GetComponent<CameraAnimator>().FocusTarget(
                                                            _theSnake.GetNode(0).gameObject.transform, 3f, 0.5f,
                                                            delegate
                                                            {
                                                                GameManager.Instance.ShowMessage(tutoMsg,
                                                                    delegate
                                                                    {
                                                                        Camera.main.GetComponent<CameraAnimator>()
                                                                            .SetGameCamera(1f, delegate
                                                                            {
                                                                                bool up = false;

                                                                                if (CheckDirectionPermisive(
                                                                                        _previousDirection,
                                                                                        Direction.Up) &&
                                                                                    CanMove(_theSnake.position.x,
                                                                                        _theSnake.position.y + 1))
                                                                                {
                                                                                    up = true;
                                                                                }

                                                                                bool down = false;

                                                                                if (CheckDirectionPermisive(
                                                                                        _previousDirection,
                                                                                        Direction.Down) &&
                                                                                    CanMove(_theSnake.position.x,
                                                                                        _theSnake.position.y - 1))
                                                                                {
                                                                                    down = true;
                                                                                }

                                                                                bool left = false;

                                                                                if (CheckDirectionPermisive(
                                                                                        _previousDirection,
                                                                                        Direction.Left) &&
                                                                                    CanMove(_theSnake.position.x - 1,
                                                                                        _theSnake.position.y))
                                                                                {
                                                                                    left = true;
                                                                                }

                                                                                bool right = false;

                                                                                if (CheckDirectionPermisive(
                                                                                        _previousDirection,
                                                                                        Direction.Right) &&
                                                                                    CanMove(_theSnake.position.x + 1,
                                                                                        _theSnake.position.y))
                                                                                {
                                                                                    right = true;
                                                                                }

                                                                                // Pairs are checked before single directions; with
                                                                                // three open directions the first matching pair
                                                                                // wins, so left, right and up together give 15.
                                                                                if (left && right)
                                                                                {
                                                                                    _tutorialPhase = 15;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (up && down)
                                                                                    {
                                                                                        _tutorialPhase = 16;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (left && up)
                                                                                        {
                                                                                            _tutorialPhase = 17;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (left && down)
                                                                                            {
                                                                                                _tutorialPhase = 18;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (right && up)
                                                                                                {
                                                                                                    _tutorialPhase = 19;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (right && down)
                                                                                                    {
                                                                                                        _tutorialPhase = 20;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        if (left)
                                                                                                        {
                                                                                                            _tutorialPhase =
                                                                                                                11;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            if (right)
                                                                                                            {
                                                                                                                _tutorialPhase =
                                                                                                                    12;
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                if (up)
                                                                                                                {
                                                                                                                    _tutorialPhase =
                                                                                                                        13;
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    if (down)
                                                                                                                    {
                                                                                                                        _tutorialPhase =
                                                                                                                            14;
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        // No open direction: the run ends like a normal
                                                                                                                        // crash, every pad button is enabled, and the method
                                                                                                                        // returns before any hint is shown.
                                                                                                                        Suicide();

                                                                                                                        if ((bool)_charArrowGuide)
                                                                                                                            Destroy(_charArrowGuide);

                                                                                                                        _suiciding =
                                                                                                                            true;
                                                                                                                        GameStateManager
                                                                                                                            .instance
                                                                                                                            .ChangeGameState(
                                                                                                                                GameState
                                                                                                                                    .PreGameOver
                                                                                                                            );

                                                                                                                        if (PrefsManager
                                                                                                                                .Instance
                                                                                                                                .GetControl() ==
                                                                                                                            4)
                                                                                                                        {
                                                                                                                            DPADController
                                                                                                                                dpad =
                                                                                                                                    FindObjectOfType
                                                                                                                                        <DPADController
                                                                                                                                        >();

                                                                                                                            if (dpad != null)
                                                                                                                                dpad.ButtonPressed(
                                                                                                                                    Direction.None);

                                                                                                                            DPADController
                                                                                                                                    .downEnabled =
                                                                                                                                true;
                                                                                                                            DPADController
                                                                                                                                    .upEnabled =
                                                                                                                                true;
                                                                                                                            DPADController
                                                                                                                                    .leftEnabled =
                                                                                                                                true;
                                                                                                                            DPADController
                                                                                                                                    .rightEnabled =
                                                                                                                                true;
                                                                                                                        }

                                                                                                                        return;
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }

                                                                                {
                                                                                    // Only the directions found open are enabled on the
                                                                                    // pad and shown by the hint.
                                                                                    if (PrefsManager.Instance
                                                                                            .GetControl() == 4)
                                                                                    {
                                                                                        DPADController dpad =
                                                                                            FindObjectOfType<
                                                                                                DPADController>();

                                                                                        if (dpad != null)
                                                                                            dpad.ButtonPressed(
                                                                                                Direction.None);

                                                                                        DPADController.downEnabled =
                                                                                            down;
                                                                                        DPADController.upEnabled = up;
                                                                                        DPADController.leftEnabled =
                                                                                            left;
                                                                                        DPADController.rightEnabled =
                                                                                            right;
                                                                                    }

                                                                                    _tutorialAnimator.Show(left, right,
                                                                                        up, down);
                                                                                }
                                                                            });
                                                                    });
                                                            });
                                                    }));
                                                }
                                                else
                                                {
                                                    if (phase == 12)
                                                    {
                                                        _tutorialPhase = 10;
                                                        // Step 12 (five nodes): keeps free movement at phase
                                                        // 10 and freezes half a step later through Invoke
                                                        // while the third-food message shows; the game
                                                        // camera's callback resumes time.
                                                        Invoke(nameof(SetTimeScaleZero), moveRate * 0.5f);
                                                        Camera.main.GetComponent<CameraAnimator>().FocusTarget(
                                                            _theSnake.GetNode(0).gameObject.transform, 3.75f, 0.5f,
                                                            delegate
                                                            {
                                                                GameManager.Instance.ShowMessage("tutorialMessageGrabThird", 
                                                                    delegate
                                                                 {
                                                                    Camera.main.GetComponent<CameraAnimator>()
                                                                     .SetGameCamera(1f, delegate { Time.timeScale = 1f; });
                                                                  });
                                                            });
                                                    }
                                                    else
                                                    {
                                                        if (phase == 13)
                                                        {
                                                            // 99 makes TrySwipe refuse all input while the
                                                            // closing message shows.
                                                            _tutorialPhase = 99;
                                                            Invoke(nameof(SetTimeScaleZero), moveRate * 0.5f);
                                                            Camera.main.GetComponent<CameraAnimator>().FocusTarget(
                                                                _theSnake.GetNode(0).gameObject.transform, 3.75f, 0.5f,
                                                                delegate
                                                                {
                                                                    GameManager.Instance.ShowMessage(
                                                                        "tutorialMessageFinished", delegate
                                                                        {
                                                                            Camera.main.GetComponent<CameraAnimator>()
                                                                                .SetGameCamera(1f, delegate
                                                                                {
                                                                                    HUDController hud =
                                                                                        FindObjectOfType<HUDController>();

                                                                                    if (hud != null)
                                                                                    {
                                                                                        hud.pauseEnabled = true;
                                                                                    }

                                                                                    // Clearing _tutorialMode turns the running round
                                                                                    // into a normal one: TrySwipe stops filtering,
                                                                                    // Update starts its arrow-hint timer, and later
                                                                                    // foods earn spawn charges.
                                                                                    _tutorialMode = false;
                                                                                    _charArrowGuide = Instantiate(
                                                                                        PrefabList.instance
                                                                                            .GetEffect(5),
                                                                                        _foodPosition +
                                                                                        Vector3.up * 1.5f,
                                                                                        Quaternion.identity);
                                                                                    Destroy(_tutorialAnimator.gameObject);
                                                                                    Time.timeScale = 1f;

                                                                                    if (AnalyticsEventSender.Instance !=
                                                                                        null)
                                                                                    {
                                                                                        AnalyticsEventSender.Instance
                                                                                            .LogEvent(
                                                                                                "snake_tutorial_complete");
                                                                                        AnalyticsEventSender.Instance
                                                                                            .LogEvent(
                                                                                                "snake_initialized");
                                                                                    }

                                                                                    PrefsManager.Instance
                                                                                        .SetTutorialCompleted();
                                                                                    
                                                                                });
                                                                        });
                                                                });
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void StopCountdown()
        {
            if (countDownCoroutine != null)
                StopCoroutine(countDownCoroutine);
        }

        /// <summary>
        /// Drives the round lifecycle from game state changes. Entering InGame from anything but
        /// Paused or Tutorial starts a new round; returning from Paused replays the countdown when
        /// a direction is set, otherwise time resumes at once. Paused and Tutorial freeze time, and
        /// MainMenu and WorldSelection clear the board without starting a round.
        /// </summary>
        private void OnGameStateChanged(GameState prevState, GameState newState, Action hello = null)
        {
            // Lets Awake skip applying the current state when this method has already run.
            gameStateInitialized = true;

            if (newState == GameState.InGame)
            {
                if (prevState != GameState.Paused && prevState != GameState.Tutorial)
                {
                    Camera.main.GetComponent<CameraAnimator>().SetGameCamera(2f);
                    Time.timeScale = 1f;
                    ClearField();
                    InitGame();
                }
                else
                {
                    if (_nextDirection != Direction.None)
                    {
                        if (prevState == GameState.Paused)
                        {
                            if (countDownCoroutine != null)
                                StopCoroutine(countDownCoroutine);

                            // Any countdown still running is stopped first so two never run at
                            // once; this one restores the time scale when it ends.
                            countDownCoroutine = StartCoroutine(CountDownCoroutine(3, 2f, true));
                        }
                        else
                        {
                            Time.timeScale = 1f;
                        }
                    }
                    else
                    {
                        Time.timeScale = 1f;
                    }
                }
            }
            else if (newState == GameState.Paused || newState == GameState.Tutorial)
            {
                // During the opening countdown the coroutine is kept; it only counts while InGame,
                // so it waits out the pause. Once initialization is over it is stopped, and a
                // later resume starts a fresh one.
                if (_initializing == false && countDownCoroutine != null)
                    StopCoroutine(countDownCoroutine);

                Time.timeScale = 0f;
            }
            else if (newState == GameState.MainMenu || newState == GameState.WorldSelection)
            {
                if (countDownCoroutine != null)
                    StopCoroutine(countDownCoroutine);

                Time.timeScale = 1f;
                // Clears the board on the way out; ClearField's guard makes this do nothing if it
                // already ran since the last InitGame.
                ClearField();
            }
        }
    }
}
