/*
 * A lazily created single pool keyed by object name. GetObj hands out the oldest recycled object
 * of that name, or instantiates prefabs/<name>. RecycleObj files an object under its current name,
 * so a renamed object goes to another list. reset only forgets the lists and destroys nothing.
 */
using System.Collections.Generic;
using UnityEngine;

//特效对象池：prefabs/<name> 做出的对象用完回收，下次再用
public class ObjectPool
{
    static ObjectPool m_instance;

    Dictionary<string, List<GameObject>> m_pool = new Dictionary<string, List<GameObject>>();

    public static ObjectPool GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new ObjectPool();
        }
        return m_instance;
    }

    //取一个激活的对象，池里没有就从预制体新建
    public GameObject GetObj(string name)
    {
        GameObject obj = null;
        if (m_pool.ContainsKey(name) && m_pool[name].Count > 0)
        {
            obj = m_pool[name][0];
            m_pool[name].RemoveAt(0);
        }
        else
        {
            // Named after the key so RecycleObj later returns it to the same list.
            obj = Object.Instantiate(Resources.Load("prefabs/" + name)) as GameObject;
            obj.name = name;
        }
        obj.SetActive(true);
        return obj;
    }

    //回收：隐藏后放回池里
    public void RecycleObj(GameObject obj)
    {
        obj.SetActive(false);
        if (!m_pool.ContainsKey(obj.name))
        {
            m_pool[obj.name] = new List<GameObject>();
        }
        m_pool[obj.name].Add(obj);
    }

    //换场景后旧对象已销毁，清空池
    public void reset()
    {
        m_pool.Clear();
    }
}
