/*
 * Runs one level of a word-entry battle: the player types a phrase, and each matching LingPai
 * token turns it into an answer row and an energy shot at the enemies. Start loads the level data
 * and builds the LingPai list. It then either waits for the story dialog or goes straight to
 * internalNextPass, which places the tokens, spawns the first enemies and loads the tips. submit
 * lays out the typed characters as tiles named pai1..paiN. The check coroutine finds those tiles
 * by name, animates them into each matching token and calls createCyAnswer and getEnergy.
 * getEnergy leaves its strength and bullet type in shared fields for shootBullet to read when its
 * tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GM_FHL : MonoBehaviour
{
    /// <summary>
    /// Loaded once in getData; everything after it reads lingpai, enemyList, enemyGeneralMode,
    /// tip_cy, dlgData and prize from here.
    /// </summary>
    private MapData_FHL m_rawMapData;
    /// <summary>
    /// Built in getData before any scene lookup. createLingPai later binds entry i to the scene
    /// objects numbered i+1, so the scene must have one lingPai/ling_group pair per entry.
    /// </summary>
    private List<LingPai_FHL> m_lingPaiList = new List<LingPai_FHL>();

    /// <summary>
    /// Public, and this class only ever adds to it; checkFinish needs it to drop back to zero.
    /// </summary>
    public List<GameObject> m_enemyList = new List<GameObject>();
    private List<string> m_tipList = new List<string>();
    /// <summary>
    /// Written by getEnergy and read by shootBullet when the energy tween completes, not when it
    /// starts.
    /// </summary>
    private FHL_Bullet.BulletType m_tmpBulletType;
    public List<string> m_finishCYList;
    /// <summary>
    /// Serves both as the spawned-enemy count and as the index of the next enemyList entry for
    /// createRemainEnemy.
    /// </summary>
    private int m_spawnedEnemyCount;

    private float m_tmpGetEnergyNum;

    /// <summary>
    /// Index of the next entry in m_tipList to show; it only grows, so each tip is shown at most
    /// once.
    /// </summary>
    private int m_tmpTipIndex;

    // Start is called before the first frame update
    void Start()
    {
        // getData must run first: both branches below end in internalNextPass, which reads
        // m_rawMapData and m_lingPaiList.
        getData();

        Global.g_playBGMusic("fhl_bg", 1.0f);
        if(Global.g_bEnableDialog){
            // The dialog's finish callback is storyDlgFinishHandler, so the level only starts
            // after the dialog closes.
            showNpcDialog();
        }else{
            storyDlgFinishHandler();
        }
    }

    void showCloudDLG(){
        GameObject cloud_dlg = Instantiate(Resources.Load("prefabs/CLOUD_DLG") as GameObject);
        cloud_dlg.transform.parent = GameObject.Find("Canvas").transform;
        cloud_dlg.transform.localScale = Vector3.one;
        cloud_dlg.transform.localPosition = new Vector3(0,0,0);

        // Parents the cloud overlay to Canvas at its centre and starts it with play mode 0.
        cloud_dlg.GetComponent<MoveCloudDLG>().initByPicName("pic/ui/left_cloud","pic/ui/right_cloud");
        cloud_dlg.GetComponent<MoveCloudDLG>().movePlayMode(0);
    }

    /// <summary>
    /// Starts play after the story dialog or right away. Button counters are refreshed from
    /// UserData before the tokens, enemies and tips are set up.
    /// </summary>
    void internalNextPass(){
        updateShengBtn();
        updateTipBtn();
        showCloudDLG();

        createLingPai();
        initEnemys();


        getTipList();
    }

    void getTipList(){
        // Each comma-separated piece becomes one tip, in order, appended to whatever m_tipList
        // already holds.
        string[] tmpCYS = m_rawMapData.tip_cy.Split(',');
        for(int i = 0;i < tmpCYS.Length;i ++){
            m_tipList.Add(tmpCYS[i]);
        }

    }

    /// <summary>
    /// The colour is reset to opaque and any running fade is killed first, so a new message
    /// restarts the 4 second fade instead of inheriting a half-faded alpha.
    /// </summary>
    public void showMatter(string str){
        GameObject tipObj = GameObject.Find("Canvas/title_panel/tipTxt");
        tipObj.GetComponent<Text>().text = str;
        tipObj.GetComponent<Text>().color = new Color(1.0f,1.0f,1.0f,1.0f);
        tipObj.GetComponent<Text>().DOKill();
        tipObj.GetComponent<Text>().DOFade(0.0f,4.0f);
    }

    /// <summary>
    /// paraStr holds type, speed, blood, ap and startTime at indexes 0 to 4. Fewer fields throws
    /// IndexOutOfRange, and a non-number makes float.Parse throw.
    /// </summary>
    void createOneEnemy(Vector3 pos,string paraStr){
        string[] tmpArr = paraStr.Split(',');
        FHL_enemy.EnemyType eType = FHL_enemy.EnemyType.TYPE_DAOKE;
        if(tmpArr[0] == "daoke"){
            eType = FHL_enemy.EnemyType.TYPE_DAOKE;
        }else if(tmpArr[0] == "changqiang"){
            eType = FHL_enemy.EnemyType.TYPE_CHANGQIANG;
        }else if(tmpArr[0] == "arrow1"){
            eType = FHL_enemy.EnemyType.TYPE_ARROW1;
        }else if(tmpArr[0] == "arrow2"){
            eType = FHL_enemy.EnemyType.TYPE_ARROW2;
        }

        float speed = float.Parse(tmpArr[1]);
        float blood = float.Parse(tmpArr[2]);
        float ap = float.Parse(tmpArr[3]);
        float startTime = float.Parse(tmpArr[4]);

        GameObject enemy = Instantiate(Resources.Load("prefabs/enemy_"+tmpArr[0]) as GameObject);
        enemy.transform.parent = GameObject.Find("Canvas/top_panel").transform;
        enemy.transform.localScale = Vector3.one;
        enemy.transform.localPosition = pos;

        // Arguments go in a different order from the parse above: ap, then 0, then blood, then
        // speed.
        enemy.GetComponent<FHL_enemy>().initPara(eType,ap,0,blood,speed);

        // Counted here for every spawn, whether from initEnemys or createRemainEnemy, so it stays
        // in step with the next enemyList index.
        m_spawnedEnemyCount ++;

        m_enemyList.Add(enemy);
    }

    void initEnemys(){
        Vector3 basePos = new Vector3(276,-110,0);

        // The float is truncated, e.g. 1.7 becomes 1, shifting x by -20 to 256. One offset is
        // drawn per call, so every starting enemy shares one position.
        int offsetIndex = (int)(Random.Range(0f,3f));

        // enemyGeneralMode enemies spawn at start. The rest come one at a time through
        // createRemainEnemy, indexed by m_spawnedEnemyCount.
        int my_enemyCount = m_rawMapData.enemyGeneralMode;

        // enemyGeneralMode must not exceed enemyList.Length, or enemyList[i] throws.
        for(int i = 0;i < my_enemyCount;i ++){
            createOneEnemy(basePos + new Vector3(0 - offsetIndex*20,0,0),m_rawMapData.enemyList[i]);
        }


    }

    public void createRemainEnemyDelay(float t){
        // Invoke looks the method up by its string name, so renaming createRemainEnemy silently
        // stops delayed spawns.
        Invoke("createRemainEnemy",t);
    }

    public void createRemainEnemy(){
        Vector3 basePos = new Vector3(276,-110,0);

        // A wider offset range than initEnemys: up to -100 in x after truncation.
        int offsetIndex = (int)(Random.Range(0f,6f));

        int all_Count = m_rawMapData.enemyList.Length;
        // Once every entry has spawned, further calls do nothing, which is what lets checkFinish's
        // count match enemyList.Length.
        if(m_spawnedEnemyCount < all_Count){
            createOneEnemy(basePos + new Vector3(0 - offsetIndex*20,0,0),m_rawMapData.enemyList[m_spawnedEnemyCount]);
        }else{
            return;
        }

    }



    void showNpcDialog(){
        GameObject storyDLG = GameObject.Instantiate(Resources.Load("prefabs/StoryDLG") as GameObject);
        storyDLG.transform.parent = GameObject.Find("Canvas").transform;
        storyDLG.transform.localScale = Vector3.one;
        storyDLG.transform.localPosition = new Vector3(0,0,0);
        storyDLG.GetComponent<StoryDLG>().show(m_rawMapData.dlgData,new FinishHandler(storyDlgFinishHandler));
    }

    void storyDlgFinishHandler(){

        // Reactivates this object so Update and coroutines run from here on, then starts the
        // level.
        this.gameObject.SetActive(true);
        internalNextPass();
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            //按返回键的处理
            OnReturnClick();
        }
    }

    public void OnReturnClick(){
        UnityEngine.SceneManagement.SceneManager.LoadScene("SelectLevel", UnityEngine.SceneManagement.LoadSceneMode.Single);
    }

    private void createLingPai(){
        // Scene paths use i+1, so list entry 0 maps to lingPai1 and ling_group1.
        for(int i = 0;i < m_lingPaiList.Count;i ++)
        {
            string groupName = string.Format("Canvas/bottom_panel/Panel/ling_group{0}/Viewport/Content",i+1);
            string objName = string.Format("Canvas/bottom_panel/Panel/lingPai{0}",i+1);
            m_lingPaiList[i].m_lingObj = GameObject.Find(objName);
            m_lingPaiList[i].m_groupContent = GameObject.Find(groupName);

            //init lingpai
            m_lingPaiList[i].m_lingObj.transform.Find("Image").GetComponent<Image>().sprite = 
                Resources.Load<Sprite>("pic/fhl/"+m_lingPaiList[i].getPicNameByType());

            m_lingPaiList[i].m_lingObj.transform.Find("Text").GetComponent<Text>().text = m_lingPaiList[i].m_lingStr;
        }
    }

    /// <summary>
    /// Adds one answer row to the token's scroll content and scrolls to it. E.g. with 2 rows
    /// already there, the new row sits at (80,-160). After the add, the content height is 240 and
    /// content y becomes 240-550+100 = -210.
    /// </summary>
    void createCyAnswer(LingPai_FHL lingGroup,CiTiao cy)
    {
        GameObject content = lingGroup.m_groupContent;
        List<GameObject> cys = lingGroup.m_lingList;
        int ITEM_HEIGHT = 80;//content的行高
        int ITEM_WIDTH = 160;//content的宽度
        int SCROL_HEIGHT = 550;
        // Clones the hidden fhl_cy_answer template that lives in the scene rather than loading a
        // prefab.
        GameObject answerObj = Instantiate(GameObject.Find("Canvas/bottom_panel/Panel/fhl_cy_answer"));
        answerObj.GetComponent<FHL_CY_ANSWER>().setCy(cy);
        answerObj.transform.SetParent(content.transform);

        answerObj.transform.localPosition = new Vector3(ITEM_WIDTH/2,0-ITEM_HEIGHT*cys.Count,0);//初始位置,由于放在content里所以这个position不能随便设置
        answerObj.transform.localScale = new Vector3(1,1,1);//缩放
        cys.Add(answerObj);

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, ITEM_HEIGHT*cys.Count);//设置content的高度
        int y = ITEM_HEIGHT*cys.Count - SCROL_HEIGHT+100;//设置content的位置，

        content.transform.localPosition = new Vector3(0,y,0);


    }

    /// <summary>
    /// Called when getEnergy's tween ends. It hides the energy sprite and spawns a copy of
    /// role_bullet1 at the role, under the same parent, moving right at 10 units/s.
    /// </summary>
    void shootBullet(){
        GameObject theRoleObj = GameObject.Find("Canvas/top_panel/role");
        GameObject energyObj = GameObject.Find("Canvas/bottom_panel/Panel/energy");
        energyObj.SetActive(false);
        GameObject bullet_pre = GameObject.Find("Canvas/top_panel/role_bullet1");
        GameObject bulletObj = Instantiate(bullet_pre,theRoleObj.transform.position,Quaternion.Euler(0,0,0),bullet_pre.transform.parent);

        // Uses the strength and type getEnergy stored; a second getEnergy before this runs would
        // overwrite them.
        bulletObj.GetComponent<FHL_Bullet>().m_powerNum = m_tmpGetEnergyNum;
        bulletObj.GetComponent<FHL_Bullet>().setType(m_tmpBulletType);

        bulletObj.GetComponent<Rigidbody2D>().velocity = new Vector2(10,0);

        Global.g_playSound("bullet");

    }

    /// <summary>
    /// Called after createCyAnswer, so the count already includes the new answer and is at least 1.
    /// </summary>
    void getEnergy(int lingIndex){
        

        GameObject energyObj = GameObject.Find("Canvas/bottom_panel/Panel/energy");
        energyObj.SetActive(true);
        energyObj.transform.position = m_lingPaiList[lingIndex].m_lingObj.transform.position;
        Vector3 desPos = GameObject.Find("Canvas/top_panel/role").transform.position;

        LingPai_FHL tmp_lingPai = m_lingPaiList[lingIndex];

        //强度等于令牌中词条的数量*密度
        m_tmpGetEnergyNum = tmp_lingPai.m_lingList.Count;
        // Every third answer doubles the strength. E.g. 3 answers give 6, while 4 give 4.
        if(tmp_lingPai.m_lingList.Count%3 == 0){
            m_tmpGetEnergyNum *= 2;
        }

        if(tmp_lingPai.m_type == LingPai_FHL.LingPaiType.TYPE_NORMAL){
            m_tmpBulletType = FHL_Bullet.BulletType.TYPE_NORMAL;
            energyObj.transform.DOMove(desPos,0.5f).OnComplete(shootBullet);
        }else if(tmp_lingPai.m_type == LingPai_FHL.LingPaiType.TYPE_ICE){
            m_tmpBulletType = FHL_Bullet.BulletType.TYPE_ICE;
            energyObj.transform.DOMove(desPos,0.5f).OnComplete(shootBullet);
        }else if(tmp_lingPai.m_type == LingPai_FHL.LingPaiType.TYPE_THROUGH){
            m_tmpBulletType = FHL_Bullet.BulletType.TYPE_THROUGH;
            energyObj.transform.DOMove(desPos,0.5f).OnComplete(shootBullet);
        }else if(tmp_lingPai.m_type == LingPai_FHL.LingPaiType.TYPE_DEFENSE){
            // The defense type leaves m_tmpBulletType unchanged and heals defense instead of
            // firing.
            energyObj.transform.DOMove(desPos,0.5f).OnComplete(shootDefense);
        }
    }

    void shootDefense(){
        GameObject theRoleObj = GameObject.Find("Canvas/top_panel/role");
        GameObject energyObj = GameObject.Find("Canvas/bottom_panel/Panel/energy");
        energyObj.SetActive(false);

        // A fixed 1.0 regardless of m_tmpGetEnergyNum.
        float defenseNum = 1.0f;

        theRoleObj.GetComponent<FHL_Role>().addDefense(defenseNum);
    }
    
    public void submit()
    {
        GameObject inputObj = GameObject.Find("Canvas/bottom_panel/Panel/input_edit");
        string str = inputObj.transform.Find("Text").GetComponent<Text>().text.Trim();
        // Only the full-width comma is removed; checkStr is what gets laid out as tiles.
        string checkStr = str.Replace("，","");
        int width = 155;
        float scale = 0.8f;
        // Longer input gets narrower, smaller tiles: up to 4 chars use 155/0.8, 5 to 7 use
        // 100/0.6, and 8 or more use 90/0.5.
        if(checkStr.Length > 4 && checkStr.Length < 8){
            width = 100;
            scale = 0.6f;
        }else if(checkStr.Length >= 8){
            width = 90;
            scale = 0.5f;
        }
        int allWidth = checkStr.Length*width;
        // Centres the row with integer division. E.g. 4 chars give 620 total and x = -310+77 =
        // -233, so the tiles sit at -233, -78, 77 and 232.
        Vector3 basePos = new Vector3(0 -allWidth/2 + width/2,-190,0);
        // Returns before the input is cleared or the button disabled, so empty input changes
        // nothing.
        if(str.Length == 0 || checkStr.Length == 0){
            return;
        }

        inputObj.GetComponent<InputField>().text = "";
        // Stays disabled until check's last exit tween re-enables it, so a second submit cannot
        // overlap the tile names.
        GameObject.Find("Canvas/bottom_panel/Panel/submit_btn").transform.GetComponent<Button>().interactable = false;
        for(int i = 0;i < checkStr.Length;i ++){
            GameObject paiTemplate = GameObject.Find("Canvas/pai_list/pai");
            GameObject paiObj = Instantiate(paiTemplate,paiTemplate.transform.position,Quaternion.Euler(0,0,0),paiTemplate.transform.parent);
            Vector3 oldPos = inputObj.transform.position;
            // These names are how check finds the tiles; they must run pai1..paiN with N =
            // checkStr.Length.
            paiObj.name = "pai" + (i+1).ToString();
            paiObj.transform.position = oldPos;
            paiObj.transform.localScale = Vector3.zero;
            paiObj.transform.Find("Text").GetComponent<Text>().text = checkStr.Substring(i,1);
            paiObj.transform.DOScale(scale,0.2f);
            paiObj.transform.DOLocalMove(basePos + new Vector3(i*width,0,0),0.2f);

        }

        StartCoroutine(check(str));


    }

    //检测是否构成三次答题
    bool checkThreeCi(LingPai_FHL group){
        // Called before createCyAnswer adds the row, so count+1 is the new row's number. E.g. 2
        // existing rows gives true, the same rows where getEnergy doubles strength.
        if((group.m_lingList.Count+1)%3 == 0){
            return true;
        }
        return false;
    }

    bool checkRepeat(string input){
        // Matches the raw input, commas included, against earlier accepted inputs.
        return m_finishCYList.Exists(p => p == input);
    }

    public IEnumerator check(string inputStr){
        string displayStr = inputStr.Replace("，","");
        bool bHas = false;
        bool bFirstTime = true;
        // Every token whose string appears in the input is handled, so one phrase can feed several
        // tokens, each getting its own row and shot.
        for(int i = 0;i < m_lingPaiList.Count;i ++)
        {
            if(inputStr.Contains(m_lingPaiList[i].m_lingStr)){
                // Looks up the full input, not just the token; an empty chengyu means it was not
                // found.
                CiTiao cycitiao = searchCyFromDB(inputStr);

                if(cycitiao.chengyu != ""){
                    if(checkRepeat(inputStr)){
                        showToast("这个成语之前已经输入。");
                        // Breaks out of the whole loop. A repeat caught on the first matching
                        // token leaves bHas false, so the no-match effect below also plays.
                        break;
                    }
                    bHas = true;
                    if(bFirstTime){
                        // Played once per submit even when several tokens match.
                        Effect.createFHL_Ok_Ef(Vector3.zero,checkThreeCi(m_lingPaiList[i]));
                        Global.g_playSound2("get");
                        bFirstTime = false;
                    }

                    // About 2.8 seconds pass per matching token before the next one is handled.
                    yield return new WaitForSeconds(1.0f);
                    GameObject lingPaiObj = GameObject.Find("Canvas/bottom_panel/Panel/lingPai"+(i+1).ToString());
                    for(int j = 0;j < displayStr.Length;j ++){

                        Transform tmpTrans = GameObject.Find("Canvas/pai_list/pai"+(j+1).ToString()).transform;

                        // Clones fly to the token and are destroyed, so the original tiles remain
                        // for the exit animation below.
                        GameObject mvObj = Instantiate(tmpTrans.gameObject,tmpTrans.position,Quaternion.Euler(0,0,0),tmpTrans.parent);

                        mvObj.transform.DOScale(0f,0.3f);
                        mvObj.transform.DOMove(lingPaiObj.transform.position,0.3f).OnComplete(()=>{
                            Destroy(mvObj);
                        });
                    }
                    yield return new WaitForSeconds(1.0f);
                    createCyAnswer(m_lingPaiList[i],cycitiao);

                    getEnergy(i);


                    yield return new WaitForSeconds(0.8f);

                }


            }
        }

        if(!bHas){
            Effect.createPD_Sad_Ef(Vector3.zero);
            Global.g_playSound2("pd_false");
            yield return new WaitForSeconds(1.5f);
        }else{
            // Stored as typed, matching the form checkRepeat compares against.
            m_finishCYList.Add(inputStr);
        }

        for(int i = 0;i < displayStr.Length;i ++){
            // Walks the tiles from last to first, 0.2 seconds apart. E.g. with 4 tiles, pai4
            // leaves at 0 and pai1 at 0.6; pai1's tween re-enables submit.
            GameObject paiObj = GameObject.Find("Canvas/pai_list/pai"+(displayStr.Length-i).ToString());
            if(i == displayStr.Length-1){
                paiObj.transform.DOLocalMove(paiObj.transform.localPosition + new Vector3(800,0,0),0.3f).SetDelay(i*0.2f).OnComplete(()=>{

                    GameObject.Find("Canvas/bottom_panel/Panel/submit_btn").transform.GetComponent<Button>().interactable = true;

                    Destroy(paiObj);
                });

            }else{
                paiObj.transform.DOLocalMove(paiObj.transform.localPosition + new Vector3(800,0,0),0.3f).SetDelay(i*0.2f).OnComplete(()=>{
                    Destroy(paiObj);
                });
                
            }
        }

    }


    private CiTiao searchCyFromDB(string cy){
        return DBHandler.searchCiTiao(cy);
    }

    /// <summary>
    /// If this prize is already recorded for the user, it is blanked so the finish dialog gets an
    /// empty prize.
    /// </summary>
    void checkPrizeData(){
        if(UserDBHandler.bFinishInPrizeTB(m_rawMapData.prize)){
            m_rawMapData.prize = "";
        }
    }
    
    private void getData()
    {
        m_rawMapData = MapData_FHL.readData(Global.g_loadingLevelInfo.m_dataFileName);

        checkPrizeData();

        {
            // Token strings are comma-separated; their count sets how many type indexes are made.
            string[] arr = m_rawMapData.lingpai.Split(',');

            int temp = arr.Length;
            int[] typearr= new int[temp];
            for(int x=0;x<temp;x++)
                typearr[x] = x;

            // The indexes 0..n-1 go by ref to Global.g_randomArr, and each is then cast straight
            // to LingPaiType by position.
            Global.g_randomArr(ref typearr, temp);

            for(int i = 0;i < arr.Length;i ++)
            {
                LingPai_FHL my_lingPai = new LingPai_FHL(arr[i],(LingPai_FHL.LingPaiType) typearr[i]);
                m_lingPaiList.Add(my_lingPai);

            }
        }

    }

    public void onShengClick(){

        // Zero or fewer gives only an alert sound; nothing is consumed.
        if(UserData.g_shengNum <= 0){
            Global.g_playSound("alert");
            return;
        }

        GameObject theRoleObj = GameObject.Find("Canvas/top_panel/role");
        // Heals half the maximum and clamps to the maximum. E.g. 30 of 100 becomes 80, while 70
        // becomes 100.
        theRoleObj.GetComponent<FHL_Role>().m_currlifeNum += theRoleObj.GetComponent<FHL_Role>().m_allLiftNum/2;
        if(theRoleObj.GetComponent<FHL_Role>().m_currlifeNum > theRoleObj.GetComponent<FHL_Role>().m_allLiftNum){
            theRoleObj.GetComponent<FHL_Role>().m_currlifeNum = theRoleObj.GetComponent<FHL_Role>().m_allLiftNum;
        }
        theRoleObj.GetComponent<FHL_Role>().updateXueTiao();

        Global.g_playSound("tea");

        UserData.g_shengNum -= 1;
        // Saved at once so the count survives leaving the level.
        PlayerPrefs.SetInt("sheng_num",UserData.g_shengNum);
        updateShengBtn();
        showToast("你吃下点人参，脸色顿时红润了不少。");
    }

    void showToast(string str){
        // Spawned at world position (0,2.4,0) under toastPanel, then drifts 150 local units up
        // over 3 seconds.
        Vector3 pos = new Vector3(0,2.4f,0);
        GameObject tip = Instantiate(Resources.Load("prefabs/toast") as GameObject,pos,Quaternion.Euler(0,0,0),GameObject.Find("Canvas/toastPanel").transform);
        tip.GetComponent<ToastHandler>().m_str = str;
        tip.transform.DOLocalMoveY(tip.transform.localPosition.y + 150,3.0f);
    }

    public void onTipClick(){
        // Out of fu is checked before running out of tips, so only the second case shows a
        // message.
        if(UserData.g_fuNum <= 0){
            Global.g_playSound("alert");
            return;
        }

        if(m_tmpTipIndex >= m_tipList.Count){
            Global.g_playSound("alert");
            showToast("不能再提示了，自己好好想想~");
            return;
        }

        GameObject fuTemplate = GameObject.Find("Canvas/toastPanel/fu");
        GameObject fuCard = GameObject.Instantiate(fuTemplate);
        
        fuCard.transform.Find("text").GetComponent<Text>().text = m_tipList[m_tmpTipIndex];
        m_tmpTipIndex ++;
        fuCard.transform.parent = fuTemplate.transform.parent;
        fuCard.transform.localScale = Vector3.one;
        // Integer Random.Range excludes its maximum, so x runs from -100 to 99.
        int rand = Random.Range(-100,100);
        fuCard.transform.localPosition = new Vector3(rand,760,0);
        // Falls from 760 to -2000 at a constant speed over 5 seconds, then destroys itself.
        fuCard.transform.DOLocalMoveY(-2000,5f).SetEase(Ease.Linear).OnComplete(()=>{
            Destroy(fuCard);
        });

        Global.g_playSound("tip");
        UserData.g_fuNum -= 1;
        PlayerPrefs.SetInt("fu_num",UserData.g_fuNum);
        updateTipBtn();
    }

    public bool checkFinish(){
        // Both must hold: every enemyList entry has spawned, and no spawned enemy is left in
        // m_enemyList.
        if(m_spawnedEnemyCount == m_rawMapData.enemyList.Length && m_enemyList.Count == 0){
            return true;
        }
        return false;
    }

    public void showFinishDlg(){
        Global.g_playSound("success");

        // Cast truncates, e.g. 12.9 life reports as 12.
        int remainLife = (int)GameObject.Find("Canvas/top_panel/role").GetComponent<FHL_Role>().m_currlifeNum;
        //弹出一个完成对话框
        GameObject finish_dlg = GameObject.Find("Canvas/FINISH_DLG");
        // Starts 1500 above centre and slides in after a 2 second delay.
        finish_dlg.transform.localPosition = Vector3.zero + new Vector3(0,1500,0);
        finish_dlg.transform.DOLocalMove(Vector3.zero,0.5f).SetDelay(2.0f);
        finish_dlg.GetComponent<FHL_FinishDlg>().init(m_finishCYList,m_rawMapData.prize,remainLife);
    }

    public void showFailDlg(){
        for(int i = 0;i < m_enemyList.Count;i ++){
            // Freezes the remaining enemies' animations before the fail dialog slides in.
            m_enemyList[i].GetComponent<Animator>().speed = 0;
        }
        Global.g_playSound("fail");
        GameObject failDlg = GameObject.Find("Canvas/FAIL_DLG");
        failDlg.transform.localPosition = Vector3.zero + new Vector3(0,1500,0);
        failDlg.transform.DOLocalMove(Vector3.zero,0.5f).SetDelay(2.0f);
        failDlg.GetComponent<FHL_FinishDlg>().initLost();
    }

    void updateTipBtn(){
        GameObject.Find("Canvas/title_panel/fuBtn/Text").GetComponent<Text>().text = UserData.g_fuNum.ToString();
    }

    void updateShengBtn(){
        GameObject.Find("Canvas/title_panel/shengBtn/Text").GetComponent<Text>().text = UserData.g_shengNum.ToString();
    }
}
