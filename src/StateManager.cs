using System;
using System.Linq;
using UniRx;

/// <summary>
/// The game's states. A state's streams fire when it starts and ends, and on every Update and
/// FixedUpdate while it is the current one. The game starts in Title.
/// </summary>
public class StateManager : SingletonMonoBehaviour<StateManager>
{
    public class State
    {
        internal readonly Subject<Unit> start = new Subject<Unit>();
        internal readonly Subject<Unit> update = new Subject<Unit>();
        internal readonly Subject<Unit> fixedUpdate = new Subject<Unit>();
        internal readonly Subject<Unit> end = new Subject<Unit>();

        public IObservable<Unit> OnStart => start;
        public IObservable<Unit> OnUpdate => update;
        public IObservable<Unit> OnFixedUpdate => fixedUpdate;
        public IObservable<Unit> OnEnd => end;
    }

    private static State[] states = NewStates();
    private State current;

    public static State Title => states[0];
    public static State Matching => states[1];
    public static State CountDown => states[2];
    public static State Game => states[3];
    public static State Result => states[4];
    public static State Success => states[5];
    public static State LosePlayer => states[6];
    public static State Back => states[7];
    public static State SkinUI => states[8];
    public static State SettingUI => states[9];

    private static State[] NewStates() => Enumerable.Range(0, 10).Select(_ => new State()).ToArray();

    private void Awake()
    {
        // A new scene starts with fresh states, so nothing of an earlier scene is called.
        states = NewStates();
    }

    public bool NowStateIs(State state)
    {
        return current == state;
    }

    public void ShiftTo(State state)
    {
        current?.end.OnNext(Unit.Default);
        current = state;
        state.start.OnNext(Unit.Default);
    }

    private void Update()
    {
        // Title starts on the first frame, once every other object has subscribed in its Start.
        if (current == null)
        {
            ShiftTo(Title);
        }

        current.update.OnNext(Unit.Default);
    }

    private void FixedUpdate()
    {
        current?.fixedUpdate.OnNext(Unit.Default);
    }
}
