/// <summary>
/// Static registry of scene-wide objects, where each property has a matching setter. GamePool, for
/// example, registers itself in Awake. A getter returns null until its setter has run. g_jlPath and
/// g_optPath are separate slots of the same JLPath type, and BoxOpt reads g_optPath.
/// </summary>
public class GameHome
{
    private static int type;

    private static int typeNumber;

    public static GamePool GamePool { get; private set; }

    public static void SetGamePool(GamePool ptr)
    {
        GamePool = ptr;
    }

    public static GM_JL GameManager { get; private set; }

    public static void SetGameManager(GM_JL ptr)
    {
        GameManager = ptr;
    }


    public static JLPath g_jlPath { get; private set; }

    public static void SetJLPath(JLPath ptr)
    {
        g_jlPath = ptr;
    }

    public static JLPath g_optPath { get; private set; }

    public static void SetOptPath(JLPath ptr)
    {
        g_optPath = ptr;
    }

    public static FireBallManager FireBallManager { get; private set; }

    public static void SetFireBallManager(FireBallManager ptr)
    {
        FireBallManager = ptr;
    }

    public static NPCFire NPCFire { get; private set; }

    public static void SetNPCFire(NPCFire ptr)
    {
        NPCFire = ptr;
    }
}
