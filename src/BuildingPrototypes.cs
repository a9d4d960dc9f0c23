/*
 * Holds building data and two helper behaviours. ScaleParticles rescales a particle system by its
 * world scale when its SET flag is ticked. AutoAnim walks a list of AutoAnimType entries and, for
 * each entry matching a level and event, drives animators, activates objects, toggles particle
 * effects or plays sounds through bgMusic, with nested coroutine classes for delayed and repeated
 * sounds. Building owns an array of LevelParam, one per level, and each LevelParam holds per-level
 * costs, gains, work points, exchanges and a Cloud of texts. Six-element int arrays carry amounts,
 * and their setters keep the old array when given any other length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class ScaleParticles : MonoBehaviour {
    private float _scaleMultiplier;
    /// <summary>
    /// One-shot switch: Update scales the system and clears it again. Each new tick multiplies the
    /// current values again, so two ticks at scale 2 give a factor of 4.
    /// </summary>
    public bool SET = false;

    public virtual void Update() {
        if(this.SET) {
            // The x component of the world scale is the only factor used, so non-uniform scaling
            // on y or z is ignored.
            _scaleMultiplier = (((Component)this).transform.lossyScale.x);

            ((Component)this).particleSystem.Stop();
            // Here the parent and the particles share one GameObject, so scalePs leaves the
            // position alone.
            this.scalePs(((Component)this).gameObject, ((Component)this).particleSystem);
            ((Component)this).particleSystem.Play();

            this.SET = false;
        }
    }

    /// <summary>
    /// Multiplies start size, gravity and start speed by the stored factor. For example, with
    /// lossyScale.x of 2 and startSize 0.5, startSize becomes 1. The local position is scaled as
    /// well, but only when the particle system sits on a child rather than on the parent itself.
    /// </summary>
    public virtual void scalePs(GameObject __parent, ParticleSystem __particles) {
        if(__parent != ((Component)__particles).gameObject)
            ((Component)__particles).transform.localPosition = ((Component)__particles).transform.localPosition * _scaleMultiplier;

        __particles.startSize = __particles.startSize * _scaleMultiplier;
        __particles.gravityModifier = __particles.gravityModifier * _scaleMultiplier;
        __particles.startSpeed = __particles.startSpeed * _scaleMultiplier;
    }

    /// <summary>
    /// Keyframe is a struct and curve.keys hands back an array, so the keys are edited in that
    /// array and assigned back; changing keys[i] alone would not reach the curve.
    /// </summary>
    public virtual void scaleCurve(AnimationCurve curve) {
        Keyframe[] keys = curve.keys;
        for(int i = 0; i < keys.Length; i++)
            keys[i].value = keys[i].value * _scaleMultiplier;
        curve.keys = keys;
    }
}

[System.Serializable]
public class AutoAnimType
{
    public int level;
    public AutoAnimEventType @event;
    public GameObject @object;
    /// <summary>
    /// Picks the branch in AnimPlay. paramBool1, paramInt1 and paramInt2 are read only by the sound
    /// branch, through DelayedPlayer and RepeatPlayer.
    /// </summary>
    public AutoAnimDoType doType;
    public string name;
    /// <summary>
    /// Its meaning depends on doType: use SetTrigger instead of Play, the active state to set, play
    /// versus stop for effects, or play versus stop for sounds.
    /// </summary>
    public bool isTrigger;
    public bool paramBool1;
    public int paramInt1;
    public int paramInt2;
}

[System.Serializable]
public class AutoAnim : MonoBehaviour{
    public AutoAnimType[] animations;

    /// <summary>
    /// Runs every entry whose level and event both match, not just the first, so one call can fire
    /// several actions. The method returns false in every case.
    /// </summary>
    public virtual bool AnimPlay(int level, AutoAnimEventType @event) {
        for(int it = 0, __it = animations.Length; it < __it; ++it) {
            if(animations[it].level == level && animations[it].@event == @event) {
                if(animations[it].doType == AutoAnimDoType.animator) {
                    // With no object set, the Animator is searched on this object and its
                    // children; otherwise it must sit on the given object itself.
                    Animator animator = animations[it].@object == null ? (Animator)(this).GetComponentInChildren(typeof(Animator)) : (Animator)animations[it].@object.GetComponent(typeof(Animator));
                    if(animator !=null && animations[it].name != string.Empty) {
                        if(animations[it].isTrigger)
                            animator.SetTrigger(animations[it].name);
                        else
                            animator.Play(animations[it].name);
                    }

                    // The animator branch also tries a legacy Animation on the same target, so an
                    // object carrying both components gets the clip name sent to both.
                    Animation animation = animations[it].@object == null ? (Animation)(this).GetComponentInChildren(typeof(Animation)) : (Animation)animations[it].@object.GetComponent(typeof(Animation));
                    if(animation !=null && animations[it].name != string.Empty)
                        animation.Play(animations[it].name);
                }
                else if(animations[it].doType == AutoAnimDoType.activator) {
                    if(animations[it].@object)
                        animations[it].@object.gameObject.SetActive(animations[it].isTrigger);
                }
                else if(animations[it].doType == AutoAnimDoType.fx) {
                    if(animations[it].@object) {
                        ParticleSystem particle = (ParticleSystem)animations[it].@object.GetComponent(typeof(ParticleSystem));
                        if(particle) {
                            if(animations[it].isTrigger)
                                particle.Play();
                            else
                                particle.Stop();
                        }
                    }
                }
                else if(animations[it].doType == AutoAnimDoType.snd) {
                    SoundList v = new SoundList();
                    // The name field holds a semicolon-separated list, for example "a;b;c" gives
                    // three candidate sounds, one of which is picked at random when played.
                    v.names = animations[it].name.Split(";"[0]);
                    if(animations[it].isTrigger) {
                        // it is the index into animations, so the coroutine reads its parameters
                        // from the entry as it stands when it runs.
                        StartCoroutine_Auto(new DelayedPlayer(it, this, v, animations).Invoke());
                    }
                    else
                        for(int _ = 0, __ = v.names.Length; _ < __; ++_)
                            bgMusic.inst.stop(v.names[_]);
                }
            }
        }
        return false;
    }

    [System.Serializable]
    internal class SoundList {
        internal string[] names;
    }

    /// <summary>
    /// For one level, named by the string below, a rock object gets its second animation entry
    /// pointed at a model inside another building, but only while that building is still at level
    /// 0. Every other level leaves the entries untouched.
    /// </summary>
    public virtual void prepareAnimatedObjects() {
        string _ = GameController.instance.LevelName;
        switch(_) {
            case "el6level17" : if(((Transform)(this).transform).name == "l17_rock") { 
                    BuildingComponent bc = Tutorial.instance.GetBuilding("l17_treant", 0);
                    if(bc && bc.Level == 0)
                        animations[1].@object = ((Component)((Transform)bc.transform.FindChild("ModelHolder/treant_2_new"))).gameObject;
                }
                break;
        }
    }

    /// <summary>
    /// Shared between RepeatPlayer and the RepeatDone callbacks: exit counts finished sounds and
    /// needIter tells the loop to start the next one.
    /// </summary>
    [System.Serializable]
    internal class RepeatState {
        internal int exit;
        internal bool needIter;
    }

    [System.Serializable]
    internal class RepeatDone {
        internal RepeatState state;

        public RepeatDone(RepeatState state) => (this.state) = (state);
        /// <summary>
        /// Passed to playforce as the completion callback. Each finished sound raises the count and
        /// lets the loop start the next one.
        /// </summary>
        public void Invoke() {
            this.state.exit = this.state.exit + 1;
            this.state.needIter = true;
        }
    }

    [System.Serializable]
    internal class RepeatPlayer {
        internal int it;
        internal SoundList v;
        internal AutoAnim owner;
        internal AutoAnimType[] animations;

        public RepeatPlayer(int it, SoundList v, AutoAnim owner, AutoAnimType[] animations) {
            this.it = it;
            this.v = v;
            this.owner = owner;
            this.animations = animations;
        }

        /// <summary>
        /// Plays paramInt2 sounds one after another, each picked at random from the list, and
        /// starts the next only after the previous one reports done. For example, with paramInt2 =
        /// 3, exit goes 0, 1, 2, 3 and the loop ends after the third callback.
        /// </summary>
        public IEnumerator Invoke() {
            RepeatState ctrl = new RepeatState();
            ctrl.exit = 0;
            ctrl.needIter = true;
            while(ctrl.exit < animations[it].paramInt2) {
                if(ctrl.needIter) {
                    // The index is the random value times the count, truncated; with 3 names and a
                    // value of 0.5 it is (int)1.5, which is 1.
                    owner.StartCoroutine_Auto(bgMusic.inst.playforce(v.names[((int)(UnityEngine.Random.value * (v.names.Length)))], new RepeatDone(ctrl).Invoke));
                    ctrl.needIter = false;
                }
                // Waits a frame between checks so the loop does not spin inside one frame while a
                // sound is playing.
                yield return null;
            }
        }
    }

    [System.Serializable]
    internal class DelayedPlayer {
        private int it;
        private AutoAnim autoAnim;
        private SoundList v;
        private AutoAnimType[] animations;

        public DelayedPlayer(int it, AutoAnim autoAnim, SoundList v, AutoAnimType[] animations) {
            this.it = it;
            this.autoAnim = autoAnim;
            this.v = v;
            this.animations = animations;
        }

        /// <summary>
        /// Waits a random time of up to paramInt1 seconds when paramInt1 is positive. It then takes
        /// one of three paths: play with a true flag when paramBool1 is set, a single playforce
        /// when paramInt2 is 0, or a RepeatPlayer for paramInt2 plays otherwise.
        /// </summary>
        public IEnumerator Invoke() {
            if(animations[it].paramInt1 > 0)
                yield return new WaitForSeconds(UnityEngine.Random.value * animations[it].paramInt1);
            if(animations[it].paramBool1) {
                bgMusic.inst.play(v.names[(((int)(UnityEngine.Random.value * v.names.Length)))], true);
            }
            else {
                if(animations[it].paramInt2 == 0)
                    bgMusic.inst.playforce(v.names[(((int)(UnityEngine.Random.value * (v.names.Length))))]);
                else {
                    autoAnim.StartCoroutine_Auto(new RepeatPlayer(it, v, autoAnim, animations).Invoke() );
                }
            }
        }
    }
}

[System.Serializable]
public class Building {
    /// <summary>
    /// One LevelParam per building level; the array index is the level.
    /// </summary>
    private LevelParam[] _levels = (new LevelParam[] {});
    private string _name = string.Empty;
    private string _category = string.Empty; 
    private string _imagepath = string.Empty;
    private bool _alternativeResGenAnim;

    public Building(string name) {
        this._name = name;
        // Appends one default LevelParam to the empty array, so every new Building starts with a
        // single level.
        this._levels = (LevelParam[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(LevelParam), _levels, (new LevelParam[] {(new LevelParam())}));
    }

    public virtual string Name {
        get { return _name; }
        set { _name = value; }
    }

    public virtual int Levels {
        get { return _levels.Length; }
        // Replaces the array with a new one of the given length whose elements are all null; the
        // existing level data is discarded, not resized.
        set { _levels = new LevelParam[value]; }
    }
    public virtual LevelParam[] LevelParams {
        get { return _levels; }
        set { _levels = value; }
    }

    public virtual string category {
        get { return _category; }
        set { _category = value; }
    }

    public virtual string imagepath {
        get { return _imagepath; }
        set { _imagepath = value; }
    }

    public virtual bool AlternativeResGenAnim {
        get { return _alternativeResGenAnim; }
        set { _alternativeResGenAnim = value; }
    }
}

[System.Serializable]
public class LevelParam {
    private bool _accessible = true;
    private bool _interactible = true;
    /// <summary>
    /// Cost, gain and drop arrays always hold six amounts; the setters below keep the old array and
    /// log a warning for null or any other length.
    /// </summary>
    private int[] _cost = (new int[] {0, 0, 0, 0, 0, 0});
    private int[] _give = (new int[] {0, 0, 0, 0, 0, 0});
    private int[] _drop = (new int[] {0, 0, 0, 0, 0, 0});
    /// <summary>
    /// Defaults: 4 for Time, -1 for Cursor and Goto, 5 for the auto-decrease time and 10 for the
    /// manipulation timer.
    /// </summary>
    private int _time = 4;
    private UnitType _unit = UnitType.unknown;
    private string _unitanim = string.Empty;
    private bool _delete = true;
    private bool _walkthrough;
    private int _cursor = -1;
    private string _item = string.Empty;
    private string _itemNeedHard = string.Empty;
    private string _itemNeed = string.Empty;
    private GiveItem[] _giveitem = (new GiveItem[] {});
    private WorkPoint[] _workPoints = (new WorkPoint[] {});
    private ExchangeResource[] _exchangeResource = (new ExchangeResource[] {});
    private GiveSecretItem[] _givesecretitem = (new GiveSecretItem[] {});
    private Cloud _cloud;
    private bool _message;
    private bool _messageTypeCoins;
    private Vector2 _messagePos = (Vector2.zero);
    private string _action = string.Empty;
    private int _goto = -1;
    private bool _gotoforced;
    private bool _autodecreaselevel;
    private int _autodecreaseleveltime = 5;
    private ManipulatedPoint[] _manipulatedPoints = (new ManipulatedPoint[] {});
    private float _manipulatedTimer = 10;
    private bool _hideOut;
    /// <summary>
    /// The 8 is only the initial capacity; the map starts empty.
    /// </summary>
    private Dictionary<int, bool> _hideUnits = (new Dictionary<int, bool>(8));
    private bool _doNotReturnAfterWork;

    public virtual  bool Accessible {
        get { return _accessible; }
        set { _accessible = value; }
    }

    public virtual  bool Interactible {
        get { return _interactible; }
        set { _interactible = value; }
    }
    
    public virtual  int[] Cost {
        get { return _cost; }
        set { 
            int[] tmp = value; 
            if(tmp == null || tmp.Length != 6) 
                Debug.LogWarning("Wrong parameter cost!");
            else 
                _cost = tmp;
        }
    }

    public virtual  int Time {
        get { return _time; }
        set { _time = value; }
    }

    public virtual  UnitType Unit {
        get { return _unit; }
        set { _unit = value; }
    }
    


    public virtual  string UnitAnim {
        get { return _unitanim; }
        set { _unitanim = value; }
    }
    
    public virtual  string Item {
        get { return _item; }
        set { _item = value; }
    }

    public virtual  string ItemNeedHard {
        get { return _itemNeedHard; }
        set { _itemNeedHard = value; }
    }
        
    public virtual  string ItemNeed {
        get { return _itemNeed; }
        set { _itemNeed = value; }
    }

    public virtual  bool Delete {
        get { return _delete; }
        set { _delete = value; }
    }

    public virtual  bool Walkthrough {
        get { return _walkthrough; }
        set { _walkthrough = value; }
    }

    public virtual  int Cursor {
        get { return _cursor; }
        set { _cursor = value; }
    }
    
    public virtual  int[] Give {
        get { return _give; }
        set { 
            int[] tmp = value; 
            if(tmp == null || tmp.Length != 6) 
                Debug.LogWarning("Wrong parameter give!");
            else 
                _give = tmp;
        }
    }

    public virtual  int[] Drop {
        get { return _drop; }
        set {
            int[] tmp = value; 
            if(tmp == null || tmp.Length != 6) 
                Debug.LogWarning("Wrong parameter drop!");
            else 
                _drop = tmp;
        }
    }

    public virtual  GiveItem[] GiveItems {
        get { return _giveitem; }
        set { _giveitem = value; }
    }

    public virtual  GiveSecretItem[] GiveSecretItems {
        get { return _givesecretitem; }
        set { _givesecretitem = value; }
    }
    
    /// <summary>
    /// When the named item has a count above 1 and is not flagged multy, the entry stays and its
    /// name is rewritten with the count lowered by one. For example, id "axe" with count 3 becomes
    /// "axe:2". Otherwise the entry is removed from the array.
    /// </summary>
    public virtual  void DelGiveItem(GiveItem item) {
        ItemParam ip = Inventory.instance.GetItemParam(item.Name);
        if(ip.count > 1 && !ip.multy) {
            item.Name = ip.id + ":" + (ip.count -1);
            return;
        }
        UnityScript.Lang.Array itemslist = (UnityScript.Lang.Array)(System.Array)_giveitem;
        itemslist.Remove(item);
        _giveitem = itemslist.ToBuiltin(typeof(GiveItem)) as GiveItem[];
        // After the last item is removed, the field becomes null rather than an empty array,
        // unlike ClearItems, so readers of GiveItems must handle both.
        if(_giveitem.Length == 0) _giveitem = null;
    }
    
    public virtual  void ClearItems() {
        _giveitem = new GiveItem[0];
    }

    public virtual  WorkPoint[] WorkPoints {
        get { return _workPoints; }
        set { _workPoints = value; }
    }

    /// <summary>
    /// Rebuilds the array without the given point; the other entries keep their order.
    /// </summary>
    public virtual  void DelWorkPoint(WorkPoint point) {
        UnityScript.Lang.Array wplist = (UnityScript.Lang.Array)(System.Array)_workPoints;
        wplist.Remove(point);
        _workPoints = wplist.ToBuiltin(typeof(WorkPoint)) as WorkPoint[];
    }

    public virtual  void ClearWorkPoints() {
        _workPoints = new WorkPoint[0];
    }
    
    public virtual  ExchangeResource[] ExchangeResources {
        get { return _exchangeResource; }
        set { _exchangeResource = value; }
    }
    
    public virtual  void DelExchangeResources(ExchangeResource res) {
        UnityScript.Lang.Array list = (UnityScript.Lang.Array)(System.Array)_exchangeResource;
        list.Remove(res);
        _exchangeResource = list.ToBuiltin(typeof(ExchangeResource)) as ExchangeResource[];
    }
    
    public virtual  Cloud cloud {
        get { return _cloud; }
        set { _cloud = value; }
    }

    public virtual  bool Message {
        get { return _message; }
        set { 
                // Equal values return early; assigning the same value has no other effect.
                if(value == _message) return; 
                _message = value;
        }
    }

    public virtual  bool MessageTypeCoins {
        get { return _messageTypeCoins; }
        set { 
                if(value == _messageTypeCoins) return; 
                _messageTypeCoins = value;
            }
    }
    
    public virtual  Vector2 MessagePos {
        get { return _messagePos; }
        set { 
                if(value == _messagePos) return; 
                _messagePos = value;
        }
    }

    public virtual  string Action {
        get { return _action; }
        set { _action = value; }
    }
    
    public virtual  int Goto {
        get { return _goto; }
        set { _goto = value; }
    }

    public virtual  bool GotoForced {
        get { return _gotoforced; }
        set { _gotoforced = value; }
    }

    public virtual  bool AutoDecreaseLevel {
        get { return _autodecreaselevel; }
        set { _autodecreaselevel = value; }
    }

    public virtual  int AutoDecreaseLevelTime {
        get { return _autodecreaseleveltime; }
        set { _autodecreaseleveltime = value; }
    }
    
    public virtual  ManipulatedPoint[] ManipulatedPoints {
        get { return _manipulatedPoints; }
        set { _manipulatedPoints = value; }
    }
    
    public virtual  float ManipulatedTimer {
        get { return _manipulatedTimer; }
        set { _manipulatedTimer = value; }
    }

    public virtual  bool HideOut {
        get { return _hideOut; }
        set { _hideOut = value; }
    }

    public virtual  Dictionary<int, bool> HideUnits {
        get { return _hideUnits; }
        set { _hideUnits = value; }
    }

    public virtual bool DoNotReturnAfterWork {
        get { return _doNotReturnAfterWork; }
        set { _doNotReturnAfterWork = value; }
    }
}

[System.Serializable]
public class GiveItem
{
    private string _name;
    private int[] _cost;
    private string _costitem;
    private int costtype;

    public GiveItem(string name, int[] cost) {
        // A trailing "#inf" becomes ":inf", for example "key#inf" becomes "key:inf". The other two
        // constructors apply the same rewrite.
        this._name = (name.EndsWith("#inf")) ? System.String.Concat(name.Substring(0, name.Length - 4), ":inf") : name;
        // Unlike the Cost setter, the constructor stores the array without checking its length.
        this._cost = cost;
        // The three constructors differ in the CostType they set: 0 here, 2 for the one taking the
        // cost array first, and 1 for the one taking an item name as the cost.
        costtype = 0;
    }
    
    public GiveItem(int[] cost, string name) {
        this._name = (name.EndsWith("#inf")) ? System.String.Concat(name.Substring(0, name.Length - 4), ":inf") : name;
        this._cost = cost;
        costtype = 2;
    }

    public GiveItem(string name, string costitem) {
        this._name = (name.EndsWith("#inf")) ? System.String.Concat(name.Substring(0, name.Length - 4), ":inf") : name;;
        this._costitem = costitem;
        costtype = 1;
    }
    
    public virtual int CostType {
        get { return costtype; }
        set { costtype = value; }
    }
    
    public virtual string Name {
        get { return _name; }
        set { _name = value; }
    }
    
    public virtual int[] Cost {
        get { return _cost; }
        set { 
            int[] tmp = value; 
            if(tmp == null || tmp.Length != 6) 
                Debug.LogWarning("Wrong parameter item cost!");
            else 
                _cost = tmp;
        }
    }
    
    public virtual string CostItem {
        get { return _costitem; }
        set { _costitem = value; }
    }
}

[System.Serializable]
public class WorkPoint
{
    /// <summary>
    /// The constructor does not set this, so it stays 0 until assigned.
    /// </summary>
    private int _vector;
    private Vector2 _pos;
    private int _angle;
    /// <summary>
    /// Holds a Unit tied to this point; nothing in this class sets it apart from the setter.
    /// </summary>
    private Unit _waitingFor;

    public WorkPoint(Vector2 pos, int angle) {
        this._pos = pos;
        this._angle = angle;
    }

    public virtual  Vector2 pos {
        get { return _pos; }
        set { _pos = value; }
    }
    
    public virtual  int vector {
        get { return _vector; }
        set { _vector = value; }
    }
    
    public virtual  int angle {
        get { return _angle; }
        set { _angle = value; }
    }
    
    public virtual  Unit WaitingFor {
        get { return _waitingFor; }
        set { _waitingFor = value; }
    }
}
    
[System.Serializable]
public class ExchangeResource
{
    private int[] _take;
    private int[] _give;

    /// <summary>
    /// Both arrays are stored as given; only the setters below check for six elements.
    /// </summary>
    public ExchangeResource(int[] take, int[] give) {
        this._take = take;
        this._give = give;
    }
    
    public virtual int[] Take {
        get { return _take; 
       }
        set { 
            int[] tmp = value; 
            if(tmp == null || tmp.Length != 6) 
                Debug.LogWarning("Wrong parameter take!");
            else 
                _take = tmp;
        }
    }
    
    public virtual int[] Give {
        get { return _give; }
        set { 
            int[] tmp = value; 
            if(tmp == null || tmp.Length != 6) 
                Debug.LogWarning("Wrong parameter give!");
            else 
                _give = tmp;
        }
    }
}

[System.Serializable]
public class Cloud
{
    private string[] _texts = new string[0];
    private int _autoPeriod;
    private int _textIndex;

    //constructors
    
    public Cloud(string[] texts) {
        this._texts = texts;
        // This constructor uses a period of 5, which also makes Auto true.
        _autoPeriod = 5;
    }

    public Cloud(string[] texts, int period){
        this._texts = texts;
        _autoPeriod = period;
    }

    
    //accessors

    public virtual  string Text {
        // Each read returns the current text and advances the index, wrapping to the start. With
        // three texts, successive reads give indices 0, 1, 2, 0.
        get {
            if(_textIndex >= _texts.Length) _textIndex = 0; 
            var text = _texts[_textIndex];
            _textIndex++;
            return text;
        }
    }

    public virtual  string[] Texts {
        get { return _texts; }
        set { _texts = value; }
    }
    
    /// <summary>
    /// Auto is derived from Period: it reads true for any positive period. Setting it true restores
    /// the period of 5 only when the period is 0, and setting it false sets the period to 0.
    /// </summary>
    public virtual  bool Auto {
        get { return (_autoPeriod > 0); }
        set {
                if(value) {
                    if(_autoPeriod == 0) _autoPeriod = 5;
                }
                else _autoPeriod = 0;
        }
    }

    public virtual  int Period {
        get { return _autoPeriod; }
        set { _autoPeriod = value; }
    }

    /// <summary>
    /// Points at the text the next read of Text will return, before any wrap.
    /// </summary>
    public virtual  int TextIndex {
        get { return _textIndex; }
    }
}

[System.Serializable]
public class GiveSecretItem
{
    private string _name;

    public GiveSecretItem(string name) {
        this._name = name;
    }

    public virtual  string Name {
        get { return _name; }
        set { _name = value; }
    }
}

// The kinds of GiveItem.CostType, as the GiveItem constructors set them: paid with resources, with an item, or giving resources.
public static class CostTypeEnum
{
    public const int Energy = 0, Item = 1, Crystal = 2;
}
