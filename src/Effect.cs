/*
 * Builds the game's visual effects from pooled objects. Each method takes an object from
 * ObjectPool by a fixed key and places it in one of two ways: under a parent in local coordinates,
 * or at a world position with z forced to 0. It then sets scale or rotation and starts the
 * object's ParticleSystem or a DOTween tween. Every method except createCrossBomb_Ef returns the
 * object to the caller. No method here hands an object back to the pool.
 */
using DG.Tweening;
using UnityEngine;

public class Effect
{
    // 作用目标爆炸(可重用对象)
    public static GameObject createBoxBomb_Ef(Transform parentObj, Vector3 pos)
    {
        // The parent is assigned before localPosition, so pos is read in the parent's space rather
        // than in world space. Every parented factory below keeps this same order.
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_bomb");
        obj.transform.parent = parentObj;
        obj.transform.localPosition = pos;
        obj.transform.localScale = new Vector3(128f, 128f, 128f);
        // The particle system is started only after position and scale are set, so the first
        // emitted particles already appear at the target spot.
        obj.GetComponent<ParticleSystem>().Play();

        return obj;
    }

    // 十字形炸弹爆炸
    public static void createCrossBomb_Ef(Vector3 pos)
    {
        // Four separate pooled "ef_cross" objects start at the same world point, with z forced to
        // 0. Each flies out along one axis to form the arms of a cross. Nothing is returned, so
        // the caller keeps no handle to these arms.
        GameObject right = ObjectPool.GetInstance().GetObj("ef_cross");
        right.transform.position = new Vector3(pos.x, pos.y, 0);
        // The tween target is taken from the position just assigned. For pos.x = 2, this arm ends
        // at world x = 12 after 2 seconds; the left arm ends at -8.
        right.transform.DOMoveX(right.transform.position.x + 10f, 2f);

        GameObject left = ObjectPool.GetInstance().GetObj("ef_cross");
        left.transform.position = new Vector3(pos.x, pos.y, 0);
        left.transform.DOMoveX(left.transform.position.x - 10f, 2f);


        GameObject up = ObjectPool.GetInstance().GetObj("ef_cross");
        up.transform.position = new Vector3(pos.x, pos.y, 0);
        up.transform.DOMoveY(up.transform.position.y + 10f, 2f);

        GameObject down = ObjectPool.GetInstance().GetObj("ef_cross");
        down.transform.position = new Vector3(pos.x, pos.y, 0);
        down.transform.DOMoveY(down.transform.position.y - 10f, 2f);
    }

    // 十字形炸弹爆炸(H版)
    public static GameObject createCrossBombH_Ef(Transform parentObj, Vector3 pos)
    {
        // Unlike the other factories, this one starts no particle system or tween. It only
        // parents, places and scales the object.
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_crossbomb_h");
        obj.transform.parent = parentObj;
        obj.transform.localPosition = pos;
        obj.transform.localScale = new Vector3(150f, 150f, 150f);

        return obj;
    }

    // 查询
    public static GameObject createFinder_Ef(Transform parentObj, Vector3 pos)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_highlight");
        obj.transform.parent = parentObj;
        obj.transform.localPosition = pos;
        obj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        // Pauses any tweens already targeting this transform before a new rotation is added on top
        // of them.
        obj.transform.DOPause();
        // Rotates by 90 degrees around z per 1-second loop, with a linear ease, for 10 loops.
        obj.transform.DOBlendableRotateBy(new Vector3(0f, 0f, 90f), 1.0f).SetLoops(10).SetEase(Ease.Linear);
        return obj;
    }

    // 加力-词
    public static GameObject createJL_CYBomb_Ef(Transform parentObj, Vector3 pos, string cyTxt)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_jl_cyBomb");
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        obj.transform.parent = parentObj;
        obj.transform.localPosition = pos;
        // The text is written into the child TextMesh at "cypanel/cy". That child must exist in
        // the prefab, or Find returns null and the GetComponent call throws.
        obj.transform.Find("cypanel/cy").GetComponent<TextMesh>().text = cyTxt;

        // The scale change is relative: each axis grows by 1 over 0.5 seconds, so a panel at scale
        // 1 ends at 2.
        obj.transform.Find("cypanel").DOBlendableScaleBy(new Vector3(1, 1, 1), 0.5f);
        ps.Play();
        return obj;
    }

    // 加力-球
    public static GameObject createJL_BallBomb_Ef(Transform parentObj, Vector3 pos)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_jl_ballBomb");
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        obj.transform.parent = parentObj;
        obj.transform.localPosition = pos;

        ps.Play();
        return obj;
    }

    // 炼心-消除
    public static GameObject createLX_LeafBomb_Ef(Transform parentObj, Vector3 pos)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_lx_explosion");
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        obj.transform.parent = parentObj;
        obj.transform.localPosition = pos;
        ps.Play();
        return obj;
    }

    // 炼心-散开
    public static GameObject createLX_LeafFailBomb_Ef(Transform parentObj, Vector3 pos)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_lx_fail_explosion");
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        obj.transform.parent = parentObj;
        obj.transform.localPosition = pos;
        ps.Play();
        return obj;

    }

    // 拼对-爆炸
    public static GameObject createPD_CYBomb_Ef(Vector3 pos)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_pd_explosion");
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        // The world position is set directly from pos, with z forced to 0. No parent is assigned
        // here.
        obj.transform.position = new Vector3(pos.x,pos.y,0);
        ps.Play();
        return obj;
    }

    // 拼对-哭泣
    public static GameObject createPD_Sad_Ef(Vector3 pos)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_pd_sad");
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        obj.transform.position = new Vector3(pos.x, pos.y, 0);
        ps.Play();
        return obj;
    }

    // 翻汉字-OK
    public static GameObject createFHL_Ok_Ef(Vector3 pos, bool bThreeci)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_fhl_ok");
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        obj.transform.position = new Vector3(pos.x, pos.y, 0);

        // Both branches set the "tip" child explicitly. Its visibility therefore always matches
        // bThreeci, whatever state the object was in before.
        if (!bThreeci)
        {
            obj.transform.Find("tip").gameObject.SetActive(false);
        }
        else
        {
            obj.transform.Find("tip").gameObject.SetActive(true);
        }

        ps.Play();
        return obj;
    }

    // 拼拼-OK
    public static GameObject createPP_Ok_Ef(Vector3 pos)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_pp_ok");
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        obj.transform.position = new Vector3(pos.x, pos.y, 0);

        ps.Play();
        return obj;
    }

    // 汉祖加力-十字
    public static GameObject createHSJL_Cross_Ef(Vector3 pos,int ori)
    {
        GameObject obj = ObjectPool.GetInstance().GetObj("ef_hsjl_cross");
        // Scale is reset to 1 on every call, before the orientation is chosen.
        obj.transform.localScale = new Vector3(1f, 1f, 1f);

        // Only ori == 1 gives a 90-degree turn about x. Every other value, including 0 and
        // negatives, turns it 90 degrees about y.
        if (ori == 1)
        {
            obj.transform.eulerAngles = new Vector3(90, 0, 0);
        }
        else
        {
            obj.transform.eulerAngles = new Vector3(0, 90, 0);

        }
        obj.transform.position = new Vector3(pos.x, pos.y, 0);
        obj.GetComponent<ParticleSystem>().Play();
        return obj;
    }
}
