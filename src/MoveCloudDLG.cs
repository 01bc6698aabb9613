/*
 * Sets the left and right cloud images from Resources sprite paths. movePlayMode(0) then slides
 * them 1000 local units apart over two seconds with DOTween, and destroys the whole object when
 * the right cloud finishes. Any other mode does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//开场的云：左右两片云移开后自己消失
public class MoveCloudDLG : MonoBehaviour
{
    public void initByPicName(string leftPic, string rightPic)
    {
        transform.Find("left").GetComponent<Image>().sprite = Resources.Load<Sprite>(leftPic);
        transform.Find("right").GetComponent<Image>().sprite = Resources.Load<Sprite>(rightPic);
    }

    //0：左右分开
    public void movePlayMode(int mode)
    {
        if (mode == 0)
        {
            Transform left = transform.Find("left");
            Transform right = transform.Find("right");
            left.DOLocalMoveX(left.localPosition.x - 1000.0f, 2.0f);
            right.DOLocalMoveX(right.localPosition.x + 1000.0f, 2.0f).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
    }
}
