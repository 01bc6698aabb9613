/*
 * Groups the Ball objects of one ChengYu. checkCyFinish recomputes bFinish from every ball's
 * mbFinish. setCyFinishState acts on the flag stored by the last check.
 */
using System.Collections.Generic;

public class ChengYu_JL
{
    public bool bFinish = false;
    public List<Ball> mBallList = new List<Ball>();

    public bool checkCyFinish()
    {
        // With an empty list the loop does not run, so bFinish becomes true.
        for (var i = 0; i < mBallList.Count; i++)
            if (mBallList[i].mbFinish == false)
            {
                bFinish = false;
                return bFinish;
            }

        bFinish = true;
        return bFinish;
    }

    public void setCyFinishState()
    {
        // Uses the stored flag and does not recheck the balls, so call checkCyFinish first.
        if (bFinish)
        {
            for (var i = 0; i < mBallList.Count; i++)
            {
                mBallList[i].setFinishState();
            }
        }
    }

    public ChengYu mChengYu = new ChengYu();
}
