//龙珠的类型：普通黄珠，万用珠（可填任何空位）
public enum BallType
{
    /// <summary>
    /// FireBall.Type yields wanyong when its option box has m_bWanYong set.
    /// </summary>
    yellow,
    wanyong
}
