/*
 * Holds static state and helpers shared by every scene: flags for pause, input and dialogs, the
 * persistent audio manager and the level being loaded. The sound and music helpers go through the
 * AudioManager on g_audioManager. They do nothing when the user has turned sound or music off, or
 * when no manager is set. Window helpers put prefabs/<name> under the Canvas object and move menus
 * down on tall screens. All fields are statics, so values set in one scene remain in the next.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 全局变量和公用函数：声音、窗口、屏幕适配、随机、语言等。
/// </summary>
public class Global
{
    //运行状态
    public static bool g_bRunning = false;//已经从开始界面启动过
    public static bool g_bEnableDialog = true;//允许显示剧情对话
    public static bool g_bEncrypte = true;//关卡数据是否加密
    public static bool g_onTimePause = false;//计时暂停
    public static bool g_bInputEnabled = true;//允许玩家操作

    /// <summary>
    /// While this is null, every sound and music helper here does nothing.
    /// </summary>
    public static GameObject g_audioManager;//音乐控制，DontDestroyOnLoad
    public static LevelInfo g_loadingLevelInfo = new LevelInfo();//正在加载的关卡

    public const int g_gridSize = 10;//横竖进阶格子数 10 x 10
    public static readonly Vector3 FAR_AWAY = new Vector3(10000, 10000, 0);//屏幕外的位置

    /// <summary>
    /// Used only by g_marketClick to build the store link.
    /// </summary>
    private const string g_packageName = "com.qycy.chengyu";//应用市场的包名

    //刘海屏判定：高宽比大于 2 的屏幕
    private const float g_notchScreenRatio = 2.0f;
    //刘海屏时菜单下移的高度
    private const int g_notchAdjustHeight = 80;

    //播放音效
    public static void g_playSound(string name)
    {
        if (UserData.g_sound && g_audioManager != null)
        {
            g_audioManager.GetComponent<AudioManager>().PlayAudioEffect(name);
        }
    }

    //在第二个音效通道播放
    public static void g_playSound2(string name)
    {
        if (UserData.g_sound && g_audioManager != null)
        {
            g_audioManager.GetComponent<AudioManager>().PlayAudioEffect2(name);
        }
    }

    //播放背景音乐，淡入淡出切换
    public static void g_playBGMusic(string name)
    {
        // The default fade of 1.0 takes the fading path of the overload below.
        g_playBGMusic(name, 1.0f);
    }

    // fade > 0 时淡出旧曲再淡入新曲；fade 为 0 时立即切换。
    public static void g_playBGMusic(string name, float fade)
    {
        if (UserData.g_music && g_audioManager != null)
        {
            AudioManager am = g_audioManager.GetComponent<AudioManager>();
            // Only the sign of fade matters; its size is never passed on. Fade 0.2 and fade 5 both
            // go to PlayBGaudio, and fade 0 or less goes to PlayBGaudioQuick.
            if (fade > 0)
            {
                am.PlayBGaudio(name);
            }
            else
            {
                am.PlayBGaudioQuick(name);
            }
        }
    }

    //继续播放背景音乐
    public static void g_resumeBGMusic()
    {
        if (UserData.g_music && g_audioManager != null)
        {
            g_audioManager.GetComponent<AudioManager>().ResumeBGAudio();
        }
    }

    //创建窗口：prefabs/<name> 放到 Canvas 下，名字就是 <name>
    public static GameObject g_createPrefabWnd(string name)
    {
        // Needs a prefab at Resources prefabs/<name> and an object named Canvas, or this throws.
        // Setting transform.parent keeps the world transform, so scale and local position are
        // reset afterwards to put the window at the Canvas origin at unit scale.
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("prefabs/" + name)) as GameObject;
        obj.name = name;
        obj.transform.parent = GameObject.Find("Canvas").transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        return obj;
    }

    //刘海屏时把菜单往下移
    public static void g_adjustMenuByScreen(Transform tf)
    {
        // A null transform is ignored.
        if (tf == null) return;
        int height = g_getAdjustMenuByScreen();
        if (height != 0)
        {
            tf.localPosition -= new Vector3(0, height, 0);
        }
    }

    //刘海屏需要调整的高度，普通屏幕为 0
    public static int g_getAdjustMenuByScreen()
    {
        // Guards the division below against a zero width.
        if (Screen.width <= 0) return 0;
        // The test is strictly greater than 2. A 1080 x 2340 screen (ratio 2.17) gets 80, a 1080 x
        // 1920 screen (1.78) gets 0, and exactly 1080 x 2160 also gets 0. The 80 is subtracted
        // from the menu's local y.
        if ((float)Screen.height / Screen.width > g_notchScreenRatio)
        {
            return g_notchAdjustHeight;
        }
        return 0;
    }

    //不换行空格换成普通空格
    public static string g_replaceBreakingSpace(string str)
    {
        if (str == null) return null;
        // Only U+00A0 is replaced; other space characters are left as they are.
        return str.Replace('\u00A0', ' ');
    }

    //打乱数组前 n 个元素
    public static void g_randomArr(ref int[] arr, int n)
    {
        // Fisher–Yates shuffle of arr[0..n-1] that leaves the rest in place. Random.Range with
        // ints excludes the upper bound, so i + 1 lets an element stay where it is. n must not
        // exceed arr.Length, and an n of 0 or 1 changes nothing.
        for (int i = n - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            int tmp = arr[i];
            arr[i] = arr[j];
            arr[j] = tmp;
        }
    }

    //申请权限：只有安卓需要，其他平台没有要申请的
    public static IEnumerator g_requestPermission()
    {
        // Ends immediately when run as a coroutine.
        yield break;
    }

    //根据系统语言取得语言类型
    public static MyLanguageType g_getCurrLanguageType()
    {
        // Only traditional Chinese maps to LAN_TYPE_CH_TR; every other system language, English
        // included, gets simplified Chinese.
        if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            return MyLanguageType.LAN_TYPE_CH_TR;
        }
        return MyLanguageType.LAN_TYPE_CH;
    }

    //钱数显示，单位是文，例如 1000 -> "1000文"
    public static string g_coinChangeToDisplayTxt(int coins)
    {
        // No digit grouping: 1234567 gives "1234567文", and -5 gives "-5文".
        return coins.ToString() + "文";
    }

    //什么都不做的回调
    public static void noHandle()
    {
    }

    //暂停计时
    public static void g_myTimePause()
    {
        // Only sets the flag; RelatedCYListDLG clears it again when that list is destroyed.
        g_onTimePause = true;
    }

    //允许操作
    public static void g_enableInput()
    {
        // Only sets the flag; code that reads g_bInputEnabled decides what is blocked.
        g_bInputEnabled = true;
    }

    //禁止操作
    public static void g_disableInput()
    {
        g_bInputEnabled = false;
    }

    //删除所有子物体
    public static void DestroyChildren(Transform tf)
    {
        // Goes from the last child down. Destroy takes effect at the end of the frame, so
        // childCount still counts these children right after the call.
        for (int i = tf.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(tf.GetChild(i).gameObject);
        }
    }

    //显示插屏广告
    public static void g_showAdmobPopAD()
    {
        AdStandIn.ShowPopAd();
    }

    //打开应用市场的评分页
    public static void g_marketClick()
    {
        Application.OpenURL("market://details?id=" + g_packageName);
    }

    //成语选字的干扰字（ChengYu.genOptStrs 从前 2000 个里随机取连续的一段）
    public static string g_confuseStr =
        "一乙二十丁厂七卜人入八九几儿了力乃刀又"
        + "三于干亏士工土才寸下大丈与万上小口巾山千乞川亿个勺久凡及夕丸么广亡门义之尸弓己已子卫也女飞刃习叉马乡"
        + "丰王井开夫天无元专云扎艺木五支厅不太犬区历尤友匹车巨牙屯比互切瓦止少日中冈贝内水见午牛手毛气升长仁什片仆化仇币仍仅斤爪反"
        + "介父从今凶分乏公仓月氏勿欠风丹匀乌凤勾文六方火为斗忆订计户认心尺引丑巴孔队办以允予劝双书幻"
        + "玉刊示末未击打巧正扑扒功扔去甘世古节本术可丙左厉右石布龙平灭轧东卡北占业旧帅归且旦目叶甲申叮电号田由史只央兄叼叫另叨叹四"
        + "生失禾丘付仗代仙们仪白仔他斥瓜乎丛令用甩印乐句匆册犯外处冬鸟务包饥主市立闪兰半汁汇头汉宁穴它讨写让礼训必议讯记永司尼民出"
        + "辽奶奴加召皮边发孕圣对台矛纠母幼丝"
        + "式刑动扛寺吉扣考托老执巩圾扩扫地扬场耳共芒亚芝朽朴机权过臣再协西压厌在有百存而页匠夸夺灰达列死成夹轨邪划迈毕至此贞师尘尖"
        + "劣光当早吐吓虫曲团同吊吃因吸吗屿帆岁回岂刚则肉网年朱先丢舌竹迁乔伟传乒乓休伍伏优伐延件任伤价份华仰仿伙伪自血向似后行舟全"
        + "会杀合兆企众爷伞创肌朵杂危旬旨负各名多争色壮冲冰庄庆亦刘齐交次衣产决充妄闭问闯羊并关米灯州汗污江池汤忙兴宇守宅字安讲军许"
        + "论农讽设访寻那迅尽导异孙阵阳收阶阴防奸如妇好她妈戏羽观欢买红纤级约纪驰巡"
        + "寿弄麦形进戒吞远违运扶抚坛技坏扰拒找批扯址走抄坝贡攻赤折抓扮抢孝均抛投坟抗坑坊抖护壳志扭块声把报却劫芽花芹芬苍芳严芦劳克"
        + "苏杆杠杜材村杏极李杨求更束豆两丽医辰励否还歼来连步坚旱盯呈时吴助县里呆园旷围呀吨足邮男困吵串员听吩吹呜吧吼别岗帐财针钉告"
        + "我乱利秃秀私每兵估体何但伸作伯伶佣低你住位伴身皂佛近彻役返余希坐谷妥含邻岔肝肚肠龟免狂犹角删条卵岛迎饭饮系言冻状亩况床库"
        + "疗应冷这序辛弃冶忘闲间闷判灶灿弟汪沙汽沃泛沟没沈沉怀忧快完宋宏牢究穷灾良证启评补初社识诉诊词译君灵即层尿尾迟局改张忌际陆"
        + "阿陈阻附妙妖妨努忍劲鸡驱纯纱纳纲驳纵纷纸纹纺驴纽"
        + "奉玩环武青责现表规抹拢拔拣担坦押抽拐拖拍者顶拆拥抵拘势抱垃拉拦拌幸招坡披拨择抬其取苦若茂苹苗英范直茄茎茅林枝杯柜析板松枪"
        + "构杰述枕丧或画卧事刺枣雨卖矿码厕奔奇奋态欧垄妻轰顷转斩轮软到非叔肯齿些虎虏肾贤尚旺具果味昆国昌畅明易昂典固忠咐呼鸣咏呢岸"
        + "岩帖罗帜岭凯败贩购图钓制知垂牧物乖刮秆和季委佳侍供使例版侄侦侧凭侨佩货依的迫质欣征往爬彼径所舍金命斧爸采受乳贪念贫肤肺肢"
        + "肿胀朋股肥服胁周昏鱼兔狐忽狗备饰饱饲变京享店夜庙府底剂郊废净盲放刻育闸闹郑券卷单炒炊炕炎炉沫浅法泄河沾泪油泊沿泡注泻泳泥"
        + "沸波泼泽治怖性怕怜怪学宝宗定宜审宙官空帘实试郎诗肩房诚衬衫视话诞询该详建肃录隶居届刷屈弦承孟孤陕降限妹姑姐姓始驾参艰线练"
        + "组细驶织终驻驼绍经贯"
        + "奏春帮珍玻毒型挂封持项垮挎城挠政赴赵挡挺括拴拾挑指垫挣挤拼挖按挥挪某甚革荐巷带草茧茶荒茫荡荣故胡南药标枯柄栋相查柏柳柱柿"
        + "栏树要咸威歪研砖厘厚砌砍面耐耍牵残殃轻鸦皆背战点临览竖省削尝是盼眨哄显哑冒映星昨畏趴胃贵界虹虾蚁思蚂虽品咽骂哗咱响哈咬咳"
        + "哪炭峡罚贱贴骨钞钟钢钥钩卸缸拜看矩怎牲选适秒香种秋科重复竿段便俩贷顺修保促侮俭俗俘信皇泉鬼侵追俊盾待律很须叙剑逃食盆胆胜"
        + "胞胖脉勉狭狮独狡狱狠贸怨急饶蚀饺饼弯将奖哀亭亮度迹庭疮疯疫疤姿亲音帝施闻阀阁差养美姜叛送类迷前首逆总炼炸炮烂剃洁洪洒浇浊"
        + "洞测洗活派洽染济洋洲浑浓津恒恢恰恼恨举觉宣室宫宪突穿窃客冠语扁袄祖神祝误诱说诵垦退既屋昼费陡眉孩除险院娃姥姨姻娇怒架贺盈"
        + "勇怠柔垒绑绒结绕骄绘给络骆绝绞统"
        + "耕耗艳泰珠班素蚕顽盏匪捞栽捕振载赶起盐捎捏埋捉捆捐损都哲逝捡换挽热恐壶挨耻耽恭莲莫荷获晋恶真框桂档桐株桥桃格校核样根索哥"
        + "速逗栗配翅辱唇夏础破原套逐烈殊顾轿较顿毙致柴桌虑监紧党晒眠晓鸭晃晌晕蚊哨哭恩唤啊唉罢峰圆贼贿钱钳钻铁铃铅缺氧特牺造乘敌秤"
        + "租积秧秩称秘透笔笑笋债借值倚倾倒倘俱倡候俯倍倦健臭射躬息徒徐舰舱般航途拿爹爱颂翁脆脂胸胳脏胶脑狸狼逢留皱饿恋桨浆衰高席准"
        + "座脊症病疾疼疲效离唐资凉站剖竞部旁旅畜阅羞瓶拳粉料益兼烤烘烦烧烛烟递涛浙涝酒涉消浩海涂浴浮流润浪浸涨烫涌悟悄悔悦害宽家宵"
        + "宴宾窄容宰案请朗诸读扇袜袖袍被祥课谁调冤谅谈谊剥恳展剧屑弱陵陶陷陪娱娘通能难预桑绢绣验继"
        + "球理捧堵描域掩捷排掉堆推掀授教掏掠培接控探据掘职基著勒黄萌萝菌菜萄菊萍菠营械梦梢梅检梳梯桶救副票戚爽聋袭盛雪辅辆虚雀堂常"
        + "匙晨睁眯眼悬野啦晚啄距跃略蛇累唱患唯崖崭崇圈铜铲银甜梨犁移笨笼笛符第敏做袋悠偿偶偷您售停偏假得衔盘船斜盒鸽悉欲彩领脚脖脸"
        + "脱象够猜猪猎猫猛馅馆凑减毫麻痒痕廊康庸鹿盗章竟商族旋望率着盖粘粗粒断剪兽清添淋淹渠渐混渔淘液淡深婆梁渗情惜惭悼惧惕惊惨惯"
        + "寇寄宿窑密谋谎祸谜逮敢屠弹随蛋隆隐婚婶颈绩绪续骑绳维绵绸绿"
        + "琴斑替款堪搭塔越趁趋超提堤博揭喜插揪搜煮援裁搁搂搅握揉斯期欺联散惹葬葛董葡敬葱落朝辜葵棒棋植森椅椒棵棍棉棚棕惠惑逼厨厦硬"
        + "确雁殖裂雄暂雅辈悲紫辉敞赏掌晴暑最量喷晶喇遇喊景践跌跑遗蛙蛛蜓喝喂喘喉幅帽赌赔黑铸铺链销锁锄锅锈锋锐短智毯鹅剩稍程稀税筐"
        + "等筑策筛筒答筋筝傲傅牌堡集焦傍储奥街惩御循艇舒番释禽腊脾腔鲁猾猴然馋装蛮就痛童阔善羡普粪尊道曾焰港湖渣湿温渴滑湾渡游滋溉"
        + "愤慌惰愧愉慨割寒富窜窝窗遍裕裤裙谢谣谦属屡强粥疏隔隙絮嫂登缎缓编骗缘"
        + "瑞魂肆摄摸填搏塌鼓摆携搬摇搞塘摊蒜勤鹊蓝墓幕蓬蓄蒙蒸献禁楚想槐榆楼概赖酬感碍碑碎碰碗碌雷零雾雹输督龄鉴睛睡睬鄙愚暖盟歇暗"
        + "照跨跳跪路跟遣蛾蜂嗓置罪罩错锡锣锤锦键锯矮辞稠愁筹签简毁舅鼠催傻像躲微愈遥腰腥腹腾腿触解酱痰廉新韵意粮数煎塑慈煤煌满漠源"
        + "滤滥滔溪溜滚滨粱滩慎誉塞谨福群殿辟障嫌嫁叠缝缠"
        + "静碧璃墙撇嘉摧截誓境摘摔聚蔽慕暮蔑模榴榜榨歌遭酷酿酸磁愿需弊裳颗嗽蜻蜡蝇蜘赚锹锻舞稳算箩管僚鼻魄貌膜膊膀鲜疑馒裹敲豪膏遮"
        + "腐瘦辣竭端旗精歉熄熔漆漂漫滴演漏慢寨赛察蜜谱嫩翠熊凳骡缩"
        + "慧撕撒趣趟撑播撞撤增聪鞋蕉蔬横槽樱橡飘醋醉震霉瞒题暴瞎影踢踏踩踪蝶蝴嘱墨镇靠稻黎稿稼箱箭篇僵躺僻德艘膝膛熟摩颜毅糊遵潜潮"
        + "懂额慰劈"
        + "操燕薯薪薄颠橘整融醒餐嘴蹄器赠默镜赞篮邀衡膨雕磨凝辨辩糖糕燃澡激懒壁避缴戴擦鞠藏霜霞瞧蹈螺穗繁辫赢糟糠燥臂翼骤鞭覆蹦镰翻"
        + "鹰警攀蹲颤瓣爆疆壤耀躁嚼嚷籍魔灌蠢霸露囊罐";
}
