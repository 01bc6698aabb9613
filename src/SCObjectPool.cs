using System;
using System.Collections.Generic;

/// <summary>
/// 对象池：构造时用 factory 先造好 size 个，GetObject 依次取出，取完了再现造。
/// </summary>
public class SCObjectPool<T>
{
    private Func<T> m_factory;
    private Queue<T> m_pool = new Queue<T>();

    public SCObjectPool(Func<T> factory, int size)
    {
        m_factory = factory;
        for (int i = 0; i < size; i++)
        {
            m_pool.Enqueue(m_factory());
        }
    }

    public T GetObject()
    {
        if (m_pool.Count > 0)
        {
            return m_pool.Dequeue();
        }
        return m_factory();
    }
}
