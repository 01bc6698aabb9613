/*
 * Drives one tile of a word-picking board. It holds the tile's kind, selection state, stored text
 * and grid position, and reports selection changes to the GM_XXL component on "Canvas". A click
 * asks that component whether another tile may be added. If so, the tile joins the list and
 * animates into the selected look, and once bSelectBoxesIsFour reports true a check is scheduled.
 * Unselecting plays a short sequence, then resets the state and removes the tile from the list.
 * Monster tiles hide their text until selected, and bombing flies the tile's parent toward a fixed
 * UI target before deactivating it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;


public class Box : MonoBehaviour
{
    //格子类型
    public enum BoxType
    {
        TYPE_NORMAL = 0,
            TYPE_MONSTER = 1,
            TYPE_BOMB_CROSS = 2,  //十字消除炸弹
            TYPE_TREASURE = 3       //宝箱
            }

            //格子状态
            public enum BoxState
            {
                State_NORMAL = 0,
            State_SEL = 1,
            State_FINISH = 2
            }


            //图片名
            private string m_picName;

            //类型
            public BoxType m_type = BoxType.TYPE_NORMAL;

            //状态
            public BoxState m_state = BoxState.State_NORMAL;

            //显示的字符
            public string m_txt;

            //格子位置
            public Vector2 m_posIndex;

            //彩蛋对应的code
            public string m_prizeCode;

            //怪物状态标记
            private bool m_bisChanging = false;

            // Start is called before the first frame update
            void Start()
            {
                //初始化动画
                if (m_type != BoxType.TYPE_TREASURE) {
                    // Treasure tiles are skipped because initByType disables their Animator, so
                    // they get neither a starting clip nor the blink timer.
                    updateAnimation();
                    // With int arguments Random.Range excludes the maximum, so t is a whole number
                    // from 10 to 19; the first blink and every repeat use that same interval.
                    float t = Random.Range(10, 20);
                    InvokeRepeating("playMonsterEye", t, t);
                }
        }

        /// <summary>
        /// 怪物随机眨眼动作
        /// </summary>
        private void playMonsterEye() {
           // Only unselected monsters blink here; selected and finished tiles are filtered out by
           // the state check.
           if (m_type == BoxType.TYPE_MONSTER)
            {
                if (m_state == BoxState.State_NORMAL)
                {
                    reapteEye();
                }
            }
        }

        public void Awake()
        {

        }

        /// <summary>
        /// 是否为背景类型格子
        /// </summary>
        /// <returns></returns>
        public bool bIsCyBox()
        {
            // True for the normal and monster kinds, false for cross bombs and treasures.
            if(m_type == BoxType.TYPE_NORMAL || m_type == BoxType.TYPE_MONSTER) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 眨眼睛
        /// </summary>
        public void reapteEye()
        {
            if (m_type == BoxType.TYPE_MONSTER && m_state != BoxState.State_SEL)
            {
                // Normalized time 0 on layer 0 restarts the clip even if it is already playing.
                gameObject.GetComponent<Animator>().Play("monster_eye", 0, 0);
            }
        }

        void Update()
        {
        }

        /// <summary>
        /// 设置格子位置
        /// </summary>
        /// <param name="posIndex"></param>
        public void SetPosIndex(Vector2 posIndex)
        {
            m_posIndex = posIndex;
        }

        /// <summary>
        /// 选中框回归动作完成
        /// </summary>
        void OnFocusFinish()
        {
            GameObject focus = GameObject.Find("Canvas/focus");
            // Scale goes back to 1 after the click pulse grew it to 3.
            focus.transform.localScale = new Vector3(1f, 1f, 1f);
            // The frame is pushed 2000 local units up rather than deactivated; the next click
            // places it back on a tile.
            focus.transform.localPosition += new Vector3(0, 2000, 0);
        }

        /// <summary>
        /// 点击
        /// </summary>
        public void handleClick()
        {
            //动作未完成不能点击
            if (m_bisChanging)  {
                 // Set only while monsterToNormalAction runs and cleared by monsterPicToNormal, so
                 // clicks during that transformation do nothing.
                 return;
             }

            GM_XXL gm = GameObject.Find("Canvas").GetComponent<GM_XXL>();
            //十字炸弹不能点击
            if (m_type == BoxType.TYPE_BOMB_CROSS)
            {
                return;
            }

            //如果是宝箱不能点击
            if (m_type == BoxType.TYPE_TREASURE) {
                return;
            }

            //点击选中框动画
            GameObject focus = GameObject.Find("Canvas/focus");
            // Uses the parent's position because the tile itself moves inside its parent during
            // jumps.
            focus.transform.position = gameObject.transform.parent.position;
            // Grows from its current scale to 3 over 0.2 seconds, then OnFocusFinish resets it.
            focus.transform.DOScale(3, 0.2f).SetEase(Ease.Linear).OnComplete(OnFocusFinish);

            //默认选中动作
            if (m_state != BoxState.State_SEL) {
                //先尝试添加
                bool b  = gm.canAddToSelectList();
                //需要添加未增加
                if(!b) {
                  // A refused add leaves the tile unselected and skips the click sound, since the
                  // return comes before it.
                  return;  
                }
                // The tile enters the list before selectAction, so the four-tile count below
                // already includes it even though a monster's selected state is only set after its
                // flip ends.
                addToSelectList();
                selectAction();
                //如果已经凑齐四个时，检查是否需要成语挑战
                if(gm.bSelectBoxesIsFour()) {
                    // The check runs 0.1 seconds later, giving the selection animation a moment to
                    // start.
                    gm.CheckChengYuDelay(0.1f);
                }
            } else {
                //取消选中动作
                unselectAction(); 
            }

             //点击音效
             Global.g_playSound("btn_click");
        }

        /// <summary>
        /// 按类型初始化
        /// </summary>
        /// <param name="type"></param>
        public void initByType(BoxType type, string txt)
        {
            m_type = type;
            m_txt = txt;
            //普通格
            if (type == BoxType.TYPE_NORMAL)
            {
                // Normal tiles show their word at once; the other kinds show nothing but keep
                // m_txt so it can be revealed later.
                setDisplayText(txt);
            }
            //怪物格
            else if (type == BoxType.TYPE_MONSTER)
            {
                setDisplayText("");
            }
            //十字消除格
            else if (type == BoxType.TYPE_BOMB_CROSS) {
                setDisplayText("");
            }
            //宝箱
            else if (type == BoxType.TYPE_TREASURE)
            {
                setDisplayText("");
                //默认
                string picName = "cygs";
                // The first match wins in the order cygs, goods, people, book, with "cygs" as the
                // default; for example "book_3" loads "pic/ui/book", and "goods_1" loads
                // "pic/ui/good".
                if (txt.Contains("cygs"))
                {
                   picName = "cygs";
                }
                else if(txt.Contains("goods")) {
                    picName = "good";
                }
                else if (txt.Contains("people"))
                {
                    picName = "people_card";
                }
                 else if (txt.Contains("book"))
                {
                    picName = "book";
                }
                GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/" + picName);
                gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                // With the Animator off, updateAnimation's Play calls no longer drive this tile.
                gameObject.GetComponent<UnityEngine.Animator>().enabled = false;
                // The full txt string, not the picture name, is kept as the prize code.
                m_prizeCode = txt;
            }
        }

        /// <summary>
        /// 怪物变正常动作
        /// </summary>
        public void monsterToNormalAction() {
                if (m_type == BoxType.TYPE_MONSTER) {
                    // Blocks handleClick until the whole sequence below finishes.
                    m_bisChanging = true;
                    // The kind switches immediately, so bIsCyBox and later checks see a normal
                    // tile while the animation is still playing.
                    m_type = BoxType.TYPE_NORMAL;
                    transform.localScale = Vector3.one;
                    // Runs a 1.5 s shake, a 0.2 s turn to 90 degrees and a 0.2 s turn back, about
                    // 1.9 s in all, before the text and clip are restored.
                    DOTween.Sequence()
                    .Append(transform.DOShakeScale(1.5f, 0.5f, 10, 90, true))
                    .Append(transform.DORotate(new Vector3(0, 90, 0), 0.2f))
                    .Append(transform.DORotate(new Vector3(0, 0, 0), 0.2f))
                    .OnComplete(monsterPicToNormal);
                }
        }


        /// <summary>
        /// 怪物变正常
        /// </summary>
        public void monsterPicToNormal() {
            updateAnimation();
            setDisplayText(m_txt);
            m_bisChanging = false;
            // Forces scale 1 whatever size the shake left behind.
            transform.localScale = Vector3.one;
        }


        /// <summary>
        /// 更新格子动画
        /// </summary>
        public void updateAnimation()  {
            // The selected clip takes priority over every tile kind.
            if(m_state == BoxState.State_SEL) {
                gameObject.GetComponent<UnityEngine.Animator>().Play("box_selected", 0, 0f);
                return;
            } 
            //状态
            if (m_state == BoxState.State_NORMAL)
            {
                //普通格子
                if (m_type == BoxType.TYPE_NORMAL)
                {
                    gameObject.GetComponent<UnityEngine.Animator>().Play("normal_normal", 0, 0);
                }
                //怪物格子
                else if (m_type == BoxType.TYPE_MONSTER)
                {
                    gameObject.GetComponent<UnityEngine.Animator>().Play("monster_normal", 0, 0);
                }
                //十字炸弹格子
                else if (m_type == BoxType.TYPE_BOMB_CROSS) {
                    gameObject.GetComponent<UnityEngine.Animator>().Play("crossBomb_normal", 0, 0);
                }
            }
        }


        /// <summary>
        /// 文字显示
        /// </summary>
        public void setDisplayText(string s)
        {
           // Each call looks up the child named "Text" again and resets its colour to dark grey.
           Text mainText = transform.Find("Text").GetComponent<Text>();
           mainText.color = new Color(0.2f, 0.2f, 0.2f, 1);
           mainText.text = s;
        }

        /// <summary>
        /// 获取显示text
        /// </summary>
        /// <returns></returns>
        public string getText()
        {
            return transform.Find("Text").GetComponent<Text>().text;
        }

        /// <summary>
        /// 设置选中
        /// </summary>
        public void changeToSelected()
        {
            // The state is set before updateAnimation so the selected clip is chosen.
            m_state = BoxState.State_SEL;
            //怪物类型需要取出文字
            if (m_type == BoxType.TYPE_MONSTER)
            {
                setDisplayText(m_txt);
            }
            updateAnimation();
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        public void changeToUnSelected()
        {
            
            // The state resets first so updateAnimation below picks the normal clip for this kind.
            m_state = BoxState.State_NORMAL;
            //怪物类型需要不显示文字
            if (m_type == BoxType.TYPE_MONSTER)
            {
                setDisplayText("");
            }
            //从格子数组中移除
            removeSelectBoxFromListAction();
            updateAnimation();
        }

        /// <summary>
        /// 爆炸带特效
        /// </summary>
        void bombAndEffect() {
            // Both wrappers exist so Invoke, which takes a method name, can call bomb with a fixed
            // argument.
            bomb(true);
        }

        /// <summary>
        /// 爆炸不携带特效
        /// </summary>
        void bombOnly() {
            bomb(false);
        }

        /// <summary>
        /// 爆炸
        /// </summary>
        /// <param name="beffect">是否播放爆炸特效</param>
        void bomb(bool beffect = true) {
            GameObject bottleTarget = GameObject.Find("Canvas/Image/top_panel/hulu/huluImg");
            //播放音效
            Global.g_playSound("bomb");
            //尾焰
            GetComponent<TrailRenderer>().enabled = true;
            // After 1.5 seconds of flight the whole parent cell is deactivated, not just the tile.
            transform.parent.transform.DOMove(bottleTarget.transform.position, 1.5f, false).OnComplete(()=> {
                transform.parent.gameObject.SetActive(false);
            });
            // The half-turn rotation loops three times, each turn on from the last, so the tile
            // keeps spinning while it travels for 1.5 seconds.
            transform.parent.transform.DORotate(new Vector3(0, 0, -180), 0.5f).SetLoops(3, LoopType.Incremental);
            // Shrinks to 0.4 over 1 second, finishing before the move does.
            transform.parent.transform.DOScale(0.4f, 1);
            // Moving the parent last among its siblings draws it above the other cells while it
            // flies.
            transform.parent.transform.SetAsLastSibling();
            // FINISH keeps playMonsterEye from blinking the tile again.
            m_state = BoxState.State_FINISH;
            GM_XXL gm = GameObject.Find("Canvas").GetComponent<GM_XXL>();
            //播放爆炸特效
            if (beffect) {
                gm.playBombEf(this);
            }
        }


        /// <summary>
        /// 爆炸带特效，延迟
        /// </summary>
        /// <param name="timedelay">延迟时间</param>
        public void bombAndEffectForDelay(float timedelay) {
                // Invoke looks the method up by name, so renaming bombAndEffect would stop this
                // call without a compile error.
                Invoke("bombAndEffect", timedelay);
        }

        
        /// <summary>
        /// 爆炸不带特效，延迟
        /// </summary>
        /// <param name="timedelay">延迟时间</param>
        public void bombOnlyForDelay(float timedelay) {
                Invoke("bombOnly", timedelay);
        }

        /// <summary>
        /// 动作变怪
        /// </summary>
        public void changeToMonster()
        {
            if (m_type == BoxType.TYPE_NORMAL)
            {
                //变怪动作
                //关闭动画
                transform.DOKill(true);
                transform.DOShakeScale(1.0f, 0.5f, 10, 90, true);
                DOTween.Sequence()
                .Append(transform.DORotate(new Vector3(0, 0, 0), 0.2f))
                .OnComplete(() =>
                {
                    // The kind changes only after the 0.2 s rotation; a selected tile keeps its
                    // text showing.
                    m_type = BoxType.TYPE_MONSTER;
                    //如果不是选中状态，隐藏文字
                    if (m_state != BoxState.State_SEL)
                    {
                        setDisplayText("");
                    } 
                    updateAnimation();
                });
            }
        }


        /// <summary>
        /// 动作变正常
        /// </summary>
        public void changeToNormal()
        {
            if (m_type == BoxType.TYPE_MONSTER)
            {
                //变正常动作
                Vector3 rotationMiddle = new Vector3(0, 90, 0);
                    // The kind and text are swapped once the tile reaches 90 degrees, while the
                    // second turn back to 0 over 0.15 s starts; this path does not set
                    // m_bisChanging.
                    transform.DORotate(rotationMiddle, 0.1f).OnComplete(() =>
                    {
                        transform.DORotate(new Vector3(0, 0, 0), 0.15f);
                        m_type = BoxType.TYPE_NORMAL;

                        setDisplayText(m_txt);
                        updateAnimation();
                    });
            }
        }

        /// <summary>
        /// 选中动作
        /// </summary>
        public void selectAction() {
            // Completes earlier tweens first so their end rotations and scales do not fight the
            // new ones.
            transform.DOKill(true);
            if (m_type == BoxType.TYPE_MONSTER)
            {
                Vector3 rotationMiddle = new Vector3(0, 90, 0);
                // A monster is selected only when its flip ends: 0.1 s to 90 degrees, then
                // OnRotateHalfCompForOne turns it back over 0.15 s and marks it selected.
                transform.DORotate(rotationMiddle, 0.1f).OnComplete(OnRotateHalfCompForOne);
            }
            else
            {
                //选中变化
                changeToSelected();
            }

            //跳跃效果
            transform.DOLocalJump(new Vector3(0, 0, 0), 10, 1, 0.5f);
        }


        /// <summary>
        /// 提示动作
        /// </summary>
        public void tipAction() {
            //置顶
            transform.parent.SetAsLastSibling();
            // Two jumps of height 20 over 1 second that land back on the current position, with
            // snapping on.
            transform.DOLocalJump(transform.localPosition, 20, 2, 1, true);
            // Nothing here hides tip_pic again.
            transform.Find("tip_pic").gameObject.SetActive(true);
        }


        /// <summary>
        /// 普通选中
        /// </summary>
        private void doSelectActionForNormal() {
                //改图片
                changeToSelected();
            GM_XXL gm = GameObject.Find("Canvas").GetComponent<GM_XXL>();
            
        }

        /// <summary>
        /// 取消选中动作
        /// </summary>
        public void unselectAction()
        {
            // The shake runs on its own, while the 0.2 s rotation sequence calls
            // changeToUnSelected, so the tile leaves the list about 0.2 s after the click.
            transform.DOKill(true);
            transform.DOShakeScale(1.0f, 0.5f, 10, 90, true);
            DOTween.Sequence()
            .Append(transform.DORotate(new Vector3(0, 0, 0), 0.2f))
            .OnComplete(changeToUnSelected);
            
        }

        void OnRotateHalfCompForOne() {
            // Second half of the monster selection flip, started once the tile reaches 90 degrees.
            transform.DORotate(new Vector3(0, 0, 0), 0.15f).OnComplete(doSelectActionForNormal );
            
        }


        void OnRotateHalfCompForTwo() {

        }

        /// <summary>
        /// 添加到选中列表
        /// </summary>
        void addToSelectList() {
                //选中的object
                GameObject obj = transform.gameObject;
                // The manager receives the tile's GameObject, which it must also be given for
                // removal.
                GameObject.Find("Canvas").GetComponent<GM_XXL>().addToSelectedBoxList(obj);
        }

        /// <summary>
        /// 取消后从列表中移除
        /// </summary>
        void removeSelectBoxFromListAction() {
                //选中的object
                GameObject obj = transform.gameObject;
                // Called from changeToUnSelected, so removal happens only after the unselect
                // rotation completes.
                GameObject.Find("Canvas").GetComponent<GM_XXL>().removeFromSelectdBoxList(obj);
        }
    }
