// The player's two scenes, built in code as Unity's scene files would hold them: 0 the loading screen, 1 the farm.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers the two scene builders with Host. Each builder creates root objects, adds components
/// and fills in script fields and click listeners, so that the scripts hold their references when
/// the scene loads.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Objects made without a parent get this layer unless Root is given another. Children take
    /// their parent's layer in Make.
    /// </summary>
    public const int UILayer = 5;
    /// <summary>
    /// Set on each crop prefab root before its crops are created, so all four crops inherit it
    /// through Make.
    /// </summary>
    public const int PetLayer = 8;

    /// <summary>Screen centres (1080x1920, origin bottom left) of the six grounds.</summary>
    public static readonly Vector2[] Grounds =
    {
        new Vector2(270, 1050), new Vector2(540, 1050), new Vector2(810, 1050),
        new Vector2(270, 800), new Vector2(540, 800), new Vector2(810, 800),
    };

    /// <summary>Where each of a ground's four crops sits, from the ground's centre.</summary>
    public static readonly Vector2[] CropOffsets =
    {
        new Vector2(-50, -50), new Vector2(50, -50), new Vector2(-50, 50), new Vector2(50, 50),
    };

    /// <summary>
    /// Each crop is a 90-unit square with a hit radius of 45. Crop centres on a ground are 100
    /// apart, which leaves a 10-unit gap between neighbouring circles.
    /// </summary>
    public const float CropSize = 90;

    /// <summary>The crop prefabs: Chinese name, English name, growth seconds, coins a crop.</summary>
    public static readonly (string cn, string en, float growth, float output)[] CropTypes =
    {
        ("小麦", "Wheat", 3, 1), ("胡萝卜", "Carrot", 4, 3), ("番茄", "Tomato", 5, 9),
    };

    public static void Register()
    {
        Host.RegisterScene(0, BuildInitScene);
        // The loader in scene 0 targets this same enum index (see the sceneIndex set in
        // BuildInitScene).
        Host.RegisterScene((int)ESceneType.MainScene, BuildMainScene);
    }

    /// <summary>The object at PATH ("Root/Child/..."), shown or not; a shown one wins among same-named roots.</summary>
    public static GameObject Find(string path)
    {
        // Only the first slash splits, so "UICanvas/TopPanel/LevelBar" gives the root name
        // "UICanvas" and leaves "TopPanel/LevelBar" for transform.Find. Outer slashes are trimmed
        // first.
        string[] parts = path.Trim('/').Split('/', 2);
        // Roots that test false are skipped. Every root with a matching name is searched, because
        // several roots may share a name.
        GameObject[] found = Host.Roots.Where(r => r && r.name == parts[0])
            .Select(r => parts.Length == 1 ? r.transform : r.transform.Find(parts[1]))
            .Where(t => t).Select(t => t.gameObject).ToArray();
        // Returns null when nothing matches, otherwise the first active match, or failing that the
        // first match.
        return found.FirstOrDefault(g => g.activeInHierarchy) ?? found.FirstOrDefault();
    }

    public static void BuildInitScene()
    {
        // Builds a full-screen root centred on the 1080x1920 screen; the loading elements are
        // placed as offsets from its centre.
        Transform canvas = Root("Canvas");
        canvas.gameObject.AddComponent<Image>().sprite = Blank("loading");
        // The icon starts inactive and fully transparent. InitScene gets it together with three
        // sprites, icon0 to icon2.
        Image icon = Img(canvas, "Icon", 0, 200, 400, 400, false);
        icon.color = new Color(1, 1, 1, 0);
        Text progress = Txt(canvas, "ProgressText", 0, -500, 400, 60, "0%");
        // The slider runs from 0 to 100, matching the percent text above it.
        Slider slider = Bar(canvas, "ProgressSlider", 0, -580, 800, 40, 100);

        GDTReward gdt = new GameObject("GDT").AddComponent<GDTReward>();
        gdt.appId = "YOUR_GDT_APP_ID";
        gdt.posId = "YOUR_GDT_POS_ID";
        TiantiScript umeng = new GameObject("UmengManager").AddComponent<TiantiScript>();
        UnityAdsScripte unityAds = new GameObject("UnityAds").AddComponent<UnityAdsScripte>();
        unityAds.gameId = "YOUR_UNITY_GAME_ID";
        unityAds.testMode = true;

        // InitScene is handed the three objects created just above.
        InitScene init = new GameObject("InitScene").AddComponent<InitScene>();
        init.icon = icon;
        init.iconList = Sprites("icon", 3);
        init.GDTAds = gdt.gameObject;
        init.umeng = umeng.gameObject;
        init.unityAds = unityAds.gameObject;

        AsyncLoadScene loader = new GameObject("AsyncLoadScene").AddComponent<AsyncLoadScene>();
        loader.progressText = progress;
        loader.progressSilder = slider;
        loader.sceneIndex = (int)ESceneType.MainScene;

        GameObject sound = new GameObject("SoundManager");
        sound.AddComponent<AudioSource>();
        // 24 clips, sound0 to sound23, indexed in that order.
        sound.AddComponent<SoundManager>().soundList = Enumerable.Range(0, 24).Select(i => Clip("sound" + i)).ToArray();
        // BgMusic has its own AudioSource, separate from the one on SoundManager itself.
        Make(sound.transform, "BgMusic", 0, 0).gameObject.AddComponent<AudioSource>();

        new GameObject("DateObject").AddComponent<DateObject>();
    }

    public static void BuildMainScene()
    {
        // One background sprite for each crop type, bg0 to bg2.
        Sprite[] bgList = Sprites("bg", CropTypes.Length);
        Sprite[] knifeSprites = Sprites("knife", 3);

        Transform prefabs = Make(null, "CropPrefabs", 0, 0);
        // One prefab is made for each CropTypes entry, in the same order, under a root holder.
        GameObject[] cropsPrefabs = CropTypes.Select(c => CropPrefab(prefabs, c.cn, c.en, c.growth, c.output)).ToArray();

        // GameCanvas uses layer 0 rather than the UI layer, and everything made under it inherits
        // 0.
        Transform game = Root("GameCanvas", 0);
        Image bgImage = game.gameObject.AddComponent<Image>();
        Transform targetRoot = Make(game, "TargetRoot", 0, -35);
        GameObject[] grounds = Grounds.Select((p, i) =>
        {
            // Screen centres become local positions under TargetRoot, which sits at 960 - 35 =
            // 925. Ground0 at (270, 1050) therefore lands at (-270, 125).
            Transform g = Make(targetRoot, "Ground" + i, p.x - 540, p.y - 925);
            g.gameObject.AddComponent<Ground>();
            return g.gameObject;
        }).ToArray();
        Transform aiRoot = Make(game, "AiRoot", 0, 0);
        // The finger hint starts hidden.
        GameObject finger = Img(game, "Finger", 0, 230, 80, 80, false).gameObject;
        Image knifeImage = Img(game, "Knife", 0, 0, 100, 100, false);
        GameObject knife = knifeImage.gameObject;
        // The knife's hit radius of 40 sits inside its 100x100 image.
        knife.AddComponent<Collider2D>().radius = 40;
        knife.AddComponent<AudioSource>();
        Knife knifeScript = knife.AddComponent<Knife>();
        knifeScript.cropsSoundList = new[] { Clip("cut") };
        knifeScript.sname = "knife";

        // The test panel is a root of its own at screen (540, 560) on the UI layer. Its button and
        // toggle call the Test script.
        Transform test = Make(null, "Test", 540, 560, 1000, 120);
        Test testScript = test.gameObject.AddComponent<Test>();
        testScript.input = Img(test, "InputField", -300, 0, 300, 80).gameObject.AddComponent<InputField>();
        Btn(test, "BtnChange", 50, 0, 240, 80, _ => testScript.Change(), "Change");
        Img(test, "ToggleDouble", 350, 0, 240, 80).gameObject.AddComponent<Toggle>().onValueChanged.AddListener(testScript.HarvestChange);
        // The toggle's label is added by finding the toggle by name, since Img only returned its
        // image.
        Txt(test.Find("ToggleDouble"), "Label", 0, 0, 240, 80, "Double");

        Transform banner = Make(null, "GDTBanner", 540, 1650, 0, 0);
        GDTBanner gdtBanner = banner.gameObject.AddComponent<GDTBanner>();
        gdtBanner.appId = "YOUR_GDT_APP_ID";
        gdtBanner.posId = "YOUR_GDT_BANNER_ID";
        Txt(banner, "Information", 0, 0, 800, 50, "");

        // The UI canvas is built before GameManager exists, so BtnReview gets its listener on the
        // next line, once GameManager has been created.
        UICanvas ui = BuildUICanvas(aiRoot, knifeSprites);
        TiaozhanCanvas tz = BuildTiaozhanCanvas();

        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        ui.settingPanel.Find("Bg/BtnReview").GetComponent<Button>().onClick.AddListener(gm.OnShowAppReview);

        gm.targetRoot = targetRoot.gameObject;
        gm.cropsPrefabs = cropsPrefabs;
        gm.groundList = grounds;
        gm.uiCanvas = ui.gameObject;
        gm.gameCanvas = game.gameObject;
        gm.tiaozhanCanvas = tz.gameObject;
        gm.aiRoot = aiRoot.gameObject;
        gm.offlineSprite = ui.offlineSpriteCard.gameObject;
        // ui.transform.Find searches only under UICanvas. It therefore returns the helper buttons,
        // not the same-named figures that Helper puts under AiRoot.
        gm.moreOutputSprite = ui.transform.Find("HelperMoreOutput").gameObject;
        gm.doubleOutputSprite = ui.transform.Find("HelperDoubleOutput").gameObject;
        gm.bgImage = bgImage;
        gm.bgList = bgList;
        gm.comingSoonText = ui.transform.Find("ComingSoonText").GetComponent<Text>();
        gm.finger = finger;
        gm.knifeSpriteList = knifeSprites;
        gm.canvas = game.GetComponent<RectTransform>();
        gm.knife = knife;

        new GameObject("DataManager").AddComponent<DataManager>();
        new GameObject("ShowAdManager").AddComponent<ShowAdManager>();
        gm.csj = new GameObject("CSJManager").AddComponent<CSJManager>();
        gm.csj.codeId = "YOUR_CSJ_CODE_ID";
    }

    static GameObject CropPrefab(Transform holder, string cn, string en, float growth, float output)
    {
        // Each prefab root is inactive and has no size. Its image is named after the English name.
        Transform root = Make(holder, en, 0, 0, 0, 0, false);
        root.gameObject.layer = PetLayer;
        root.gameObject.AddComponent<Image>().sprite = Blank(en);
        CropsParent parent = root.gameObject.AddComponent<CropsParent>();
        parent.cropsName = cn;
        parent.enName = en;
        // Makes the four crops at CropOffsets. All of them share the type's growth time and coin
        // output, with two auto-harvests each.
        for (int i = 0; i < CropOffsets.Length; i++)
        {
            Image img = Img(root, "Crop" + i, CropOffsets[i].x, CropOffsets[i].y, CropSize, CropSize);
            img.gameObject.AddComponent<Collider2D>().radius = CropSize / 2;
            Crops crops = img.gameObject.AddComponent<Crops>();
            crops.growthCycle = growth;
            crops.autoHarvestTimes = 2;
            crops.outputValue = output;
        }
        return root.gameObject;
    }

    static UICanvas BuildUICanvas(Transform aiRoot, Sprite[] knifeSprites)
    {
        Transform root = Root("UICanvas");
        UICanvas ui = root.gameObject.AddComponent<UICanvas>();
        ui.jinjieScale = 50;

        // Local y 840 on a canvas centred at 960 puts the panel centre at screen 1800. With a
        // height of 240 it covers 1680 to 1920, the top edge.
        Transform top = Img(root, "TopPanel", 0, 840, 1080, 240).transform;
        Transform bar = Make(top, "LevelBar", 0, 30, 560, 120);
        ui.textPlayerLevel = Txt(bar, "LevelText", 0, 40, 300, 50, "等级1");
        ui.upgradeProgress = Bar(bar, "Progress", 0, -20, 540, 40, 1);
        ui.textProgress = Txt(bar, "ProgressText", 0, -20, 540, 40, "0 / 0");
        ui.textTotalCoin = Txt(Img(top, "CoinBar", 400, 60, 240, 70).transform, "CoinText", 0, 0, 220, 60, "0");
        ui.btnMenu = Btn(top, "BtnMenu", -470, 60, 100, 100, _ => ui.ShowSetting());
        CropCard cropCard = Img(top, "CropCard", -350, -60, 260, 60).gameObject.AddComponent<CropCard>();
        cropCard.cropName = CropTypes[0].cn;
        Txt(cropCard.transform, "TitleText", 0, 0, 260, 60, "");
        ui.textCrops = Txt(top, "TextCrops", 380, -60, 300, 80, "");

        // A centre at 960 - 735 = 225 with a height of 450 covers screen 0 to 450, the bottom
        // edge.
        Transform bottom = Img(root, "BottomPanel", 0, -735, 1080, 450).transform;
        // Cards sit at x -405, -135, 135 and 405. Each is 250 wide, so they are 270 apart with a
        // 20-unit gap.
        ui.cropUpgradeCard = Card(bottom, "CropUpgradeCard", -405, "出价");
        CropUpgradeCard cropUpgrade = ui.cropUpgradeCard.gameObject.AddComponent<CropUpgradeCard>();
        cropUpgrade.BtnImage = Blank("btn");
        cropUpgrade.unableBtnImage = Blank("btnUnable");
        PropUpgradeCrad grow = PropCard(bottom, "PropGrowthCycle", -135, "生长速度");
        grow.propName = "grow";
        ui.propGrowthCycle = grow.transform;

        ui.nextCrop = Btn(bottom, "NextCrop", -300, -165, 400, 100, t => ui.ShowUnlockCrops(t));
        Img(ui.nextCrop, "Icon", -150, 0, 80, 80);
        Txt(ui.nextCrop, "Text", 20, 30, 200, 40, "下一个作物");
        Txt(ui.nextCrop, "TitleText", 20, -5, 200, 40, "");
        Txt(ui.nextCrop, "UnlockText", 20, -35, 200, 30, "");
        // Created without a click handler; its listener is added further down, once KnifePanel
        // exists.
        Transform knifeBtn = Btn(bottom, "KnifeBtn", 100, -165, 200, 100, null, "刀");
        ui.shopBtn = Img(bottom, "ShopBtn", 360, -165, 300, 100).transform;
        Txt(ui.shopBtn, "Text", -60, 20, 160, 40, "商店");
        Txt(ui.shopBtn, "Text (1)", -60, -20, 160, 40, "更多道具");
        Txt(Img(ui.shopBtn, "Image (1)", 90, 0, 100, 60).transform, "Text", 0, 0, 100, 60, "GO!");

        // Three helper buttons down the left side at y 590, 460 and 330. Their figures sit under
        // AiRoot at x -160, 0 and 160.
        SpriteController offline = Helper(root, aiRoot, "offline", "HelperOffline", 590, -160);
        SpriteController moreOutput = Helper(root, aiRoot, "moreoutput", "HelperMoreOutput", 460, 0);
        SpriteController doubleOutput = Helper(root, aiRoot, "doubleoutput", "HelperDoubleOutput", 330, 160);
        ui.offlineSpriteCard = offline.transform;
        // Each buff card is linked to its helper button through spriteIcon.
        ui.moreOutputValueSpriteCard = BuffCard(bottom, "MoreOutputCard", 135, "出售价格", "moreoutput", moreOutput);
        ui.doubleOutputValueSpriteCard = BuffCard(bottom, "DoubleOutputCard", 405, "双倍采集", "doubleoutput", doubleOutput);

        // The two buff buttons sit on the right side at x 460.
        Buff(root, "BuffCoin", "coin", 590, "双倍价格", (b, t) => b.ShowWatchVideoForCoin(t));
        Buff(root, "BuffProfit", "profit", 460, "双倍采集", (b, t) => b.ShowWatchVideoForProfit(t));

        // Created without a handler, because its click must reach the JLTiaozhanBtn component
        // added on the next line.
        Transform jlBtn = Btn(root, "JLTiaozhanBtn", 460, 330, 130, 130, null);
        JLTiaozhanBtn jl = jlBtn.gameObject.AddComponent<JLTiaozhanBtn>();
        jlBtn.GetComponent<Button>().onClick.AddListener(jl.GotoNormalTiaozhan);
        Txt(jlBtn, "CountText", 0, 0, 130, 50, "0/3");
        Txt(jlBtn, "Text (1)", 0, 50, 130, 30, "免费奖励");
        Txt(Img(jlBtn, "Image (1)", 0, -50, 110, 36).transform, "Text", 0, 0, 110, 36, "领取");

        // The challenge button starts hidden.
        ui.btnTiaozhan = Btn(root, "BtnTiaozhan", 0, 490, 240, 120, _ => ui.GotoTiaozhan(), "", false).gameObject;

        Transform side = Make(root, "SidePanel", 0, 0);
        ui.sidePanel = side.gameObject;
        // Three hidden side buttons. Each passes its own transform to ShowSpriteInfo and holds a
        // slightly larger Image child.
        foreach (var (name, y) in new[] { ("ButtonRed", 140f), ("ButtonGreen", 20f), ("ButtonYellow", -100f) })
            Img(Btn(side, name, -460, y, 110, 110, t => ui.ShowSpriteInfo(t), null, false), "Image", 0, 0, 120, 120);
        Transform spriteBg = Overlay(side, "SpritePanel", null, "SpriteBg", "TextLv=熟练度与能力");
        // Rows at y 250, 50 and -150. Each returns its value text, and its pip holder through the
        // out field.
        ui.redText = Proficiency(spriteBg, "Red", 250, out ui.redT);
        ui.greenText = Proficiency(spriteBg, "Green", 50, out ui.greenT);
        ui.yellowText = Proficiency(spriteBg, "Yellow", -150, out ui.yellowT);
        Btn(spriteBg, "BtnGo", 0, -400, 300, 100, t => ui.CloseSpriteInfo(t), "确定");

        // Starts hidden and fully transparent.
        Text comingSoon = Txt(root, "ComingSoonText", 0, 620, 800, 80, "点击屏幕种植农作物", false);
        comingSoon.color = new Color(1, 1, 1, 0);

        // The lambda captures knifePanel while it is still null. It is read only on a click, after
        // the assignment below has run.
        KnifePanel knifePanel = null;
        Transform knifeBg = Overlay(root, "KnifePanel", () => knifePanel.KnifePanelClickClose(), "Bg", "TitleText=选择刀");
        knifePanel = knifeBg.parent.gameObject.AddComponent<KnifePanel>();
        for (int i = 0; i < knifeSprites.Length; i++)
            Img(knifeBg, "Knife" + i, -250 + 250 * i, 100, 180, 180).sprite = knifeSprites[i];
        Btn(knifeBg, "BtnClose", 400, 500, 100, 100, t => knifePanel.CloseDialogPanel(t), "X");
        knifeBtn.GetComponent<Button>().onClick.AddListener(() => knifePanel.OpenKnifePanel(knifeBtn));

        Transform setting = Overlay(root, "SettingPanel", ui.SettingPanelClickClose, "Bg",
            "TitleText=设置", "TextLangure=中文");
        ui.settingPanel = setting.parent;
        // Overrides the zero scale that Overlay set: the settings card is full size but placed
        // 1000 units left of its panel's centre.
        setting.localScale = Vector3.one;
        setting.localPosition = new Vector3(-1000, 0, 0);
        ui.soundBtn = Switch(setting, "SoundRoot", 250, "声音", "SoundToggle", ui.SoundClick);
        ui.vibateBtn = Switch(setting, "VibateRoot", 100, "震动", "VibateToggle", ui.VibateClick);
        Btn(setting, "BtnPolicy", 0, -100, 400, 90, t => ui.GotoURL(t), "隐私政策");
        // No listener here; BuildMainScene wires this button to GameManager.
        Btn(setting, "BtnReview", 0, -220, 400, 90, null, "评价");
        Btn(setting, "BtnClose", 400, 500, 100, 100, t => ui.CloseSetting(t.gameObject), "X");

        // A hidden full-screen panel whose click calls DialogClickClose. Each Dialog below is a
        // hidden card under it.
        ui.dialogPanel = Img(root, "DialogPanel", 0, 0, 1080, 1920, false).transform;
        ui.dialogPanel.gameObject.AddComponent<Button>().onClick.AddListener(ui.DialogClickClose);
        // Texts places TextLv at 440, TextTips at 350 and Text at 260. "Crops" is a holder and
        // takes no slot, so Crops/TextCrops is at 170 and Crops/TextOther at -10; SpriteObj/Text
        // (1) ends at -190.
        ui.tiaozhanBg = Dialog(ui, "TiaozhanBg", "TextLv=进阶挑战", "TextTips=30秒进阶挑战奖励：", "Text=挑战失败没有惩罚",
            "Crops", "Crops/TextCrops", "Crops/Text=新作物", "Crops/TextOther=更高售价",
            "SpriteObj", "SpriteObj/Text=好感度提升", "SpriteObj/Text (1)=全部效果增强");
        // Added after Texts, because the "Crops" holder must already exist.
        Img(ui.tiaozhanBg.Find("Crops"), "Icon", -300, 0, 100, 100);
        Btn(ui.tiaozhanBg, "BtnGo", 0, -420, 360, 110, _ => ui.GotoTiaozhan(), "挑战");
        ui.offlineBg = Dialog(ui, "OfflineBg", "TextLv=离线收益", "TextTips=离开期间，小精灵们为你赚取了：", "CoinText=0");
        ui.offLineText = ui.offlineBg.Find("CoinText").GetComponent<Text>();
        Btn(ui.offlineBg, "BtnWatchVideo", 0, -420, 360, 110, t => ui.WatchVideoGetDoubleOffLine(t), "双倍领取");
        // The VIP button starts hidden, 120 units above the watch-video button.
        Btn(ui.offlineBg, "BtnVIP", 0, -300, 360, 110, t => ui.WatchVideoGetDoubleOffLineSuccess(t), "双倍领取", false);
        ui.coinFreeBg = Dialog(ui, "CoinFreeBg", "TextTitle=免费金币", "Image", "Image/Text (1)=你将获得", "Image/CoinText=0",
            "TextTips=看一段视频获得金币");
        Btn(ui.coinFreeBg, "BtnWatchVideo", 0, -420, 360, 110, t => ui.WatchVideoGetFreeCoin(t), "领取");
        ui.normalTiaozhanBg = Dialog(ui, "NormalTiaozhanBg", "TextLv=免费奖励挑战", "TextTips=挑战成功", "Image",
            "Image/Text (1)=金币奖励", "Image/CoinText=赢取大量金币", "TextTips (1)=挑战失败没有惩罚");
        Btn(ui.normalTiaozhanBg, "BtnGo", 0, -420, 360, 110, _ => ui.GotoNormalTiaozhan(), "进入");
        ui.unlockSpriteBg = Dialog(ui, "UnlockSpriteBg", "TextLv=精灵解锁", "Image", "Image/Text", "Image/CoinText", "TextTips");
        // Texts made "Image" as a plain holder, so the Image component is added here.
        ui.unlockSpriteBg.Find("Image").gameObject.AddComponent<Image>();
        Btn(ui.unlockSpriteBg, "BtnWatchVideo", 0, -420, 360, 110, null, "解锁");
        ui.buffDoubleProfitBg = Dialog(ui, "BuffDoubleProfitBg", "TextLv=双倍采集", "TextTips=10分钟双倍采集", "Image",
            "Image/Text=00:00:00");
        Btn(ui.buffDoubleProfitBg, "BtnWatchVideo", 0, -420, 360, 110, _ => ui.BuffDoubleProfitWatch(), "+10分钟");
        ui.buffDoubleCoinBg = Dialog(ui, "BuffDoubleCoinBg", "TextLv=双倍价格", "TextTips=10分钟双倍价格", "Image",
            "Image/Text=00:00:00");
        Btn(ui.buffDoubleCoinBg, "BtnWatchVideo", 0, -420, 360, 110, _ => ui.BuffDoubleCoinWatch(), "+10分钟");
        ui.cropsBg = Dialog(ui, "CropsBg", "TextLv=未解锁", "TextTips", "TextTips (1)=加油！", "Crops", "Crops/TextCrops",
            "Crops/Text=新作物", "Crops/TextOther=更高售价");
        Img(ui.cropsBg.Find("Crops"), "Icon", -300, 0, 100, 100);
        Btn(ui.cropsBg, "BtnGo", 0, -420, 360, 110, t => ui.CloseUnlockCrops(t), "确定");

        // A click on the background calls JLPanelClickClose. jl.dialog gets the panel, not the
        // card.
        Transform jlBg = Overlay(root, "JLDialog", jl.JLPanelClickClose, "Bg", "TitleText=免费奖励挑战", "ContentText=次数用完了？别担心！",
            "Items", "Items/Text1=每天看3次视频", "Items/Text2=首次进入游戏", "Items/Text3=完成免费奖励挑战", "Text=每天最多3次");
        jl.dialog = jlBg.parent;
        // Each of Text1 to Text3 gets a hidden marker at x 250. Img adds it to the item rather
        // than to Items, so the list being walked does not change.
        foreach (Transform item in jlBg.Find("Items"))
            Img(item, "Image", 250, 0, 50, 50, false);
        Btn(jlBg, "OkBtn", 0, -420, 300, 100, t => jl.CloseDialog(t), "确定");

        // Both canvases keep the panel returned by NoConnect, not its card.
        ui.noconnectDialog = NoConnect(root, t => ui.CloseNoConnect(t));
        ui.notitunes = Make(root, "NotItunes", 0, 0, 600, 300, false);
        ui.removeadsSuccessPanle = Make(root, "RemoveAdsSuccessPanel", 0, 0, 600, 300, false);
        return ui;
    }

    /// <summary>
    /// Built while active and deactivated at the end, so the challenge canvas starts hidden with
    /// every field already set.
    /// </summary>
    static TiaozhanCanvas BuildTiaozhanCanvas()
    {
        Transform root = Root("TiaozhanCanvas");
        TiaozhanCanvas tz = root.gameObject.AddComponent<TiaozhanCanvas>();
        Transform top = Img(root, "TopPanel", 0, 840, 1080, 240).transform;
        tz.topPanel = top.gameObject;
        Btn(top, "BtnStop", -460, 60, 140, 90, t => tz.StartSceneClick(t), "停止");
        tz.textCurrLv = Txt(top, "TextCurrLv", -330, 60, 160, 50, "").gameObject;
        tz.upgradeProgress = Bar(top, "Progress", 0, 60, 480, 40, 1);
        tz.textProgress = Txt(top, "ProgressText", 0, 60, 480, 40, "0%");
        tz.textNextLv = Txt(top, "TextNextLv", 330, 60, 160, 50, "").gameObject;
        tz.timeProgress = Bar(top, "TimeProgress", 0, -40, 800, 30, 1);
        tz.textTips = Txt(root, "TextTips", 0, -310, 800, 60, "滑动开始").gameObject;
        // The countdown text starts hidden.
        tz.countText = Txt(root, "CountText", 0, 0, 300, 300, "3", false);

        Transform spriteBg = Overlay(root, "SuccessPanel", null, "SpriteBg", "TextLv=提升熟练度");
        tz.successPanel = spriteBg.parent.gameObject;
        Transform group = Make(spriteBg, "ToggleGroup", 0, 0, 800, 700);
        tz.spriteToggleGroup = group.gameObject.AddComponent<ToggleGroup>();
        // The three toggles share one ToggleGroup, and only the first starts on.
        tz.redText = ProficiencyToggle(tz.spriteToggleGroup, "ToggleOffline", 220, "离线收益", true, out tz.redT);
        tz.greenText = ProficiencyToggle(tz.spriteToggleGroup, "ToggleMoreOutput", 0, "出售价格", false, out tz.greenT);
        tz.yellowText = ProficiencyToggle(tz.spriteToggleGroup, "ToggleDoubleOutput", -220, "双倍采集", false, out tz.yellowT);
        Btn(spriteBg, "BtnGo", 0, -420, 360, 110, t => tz.ChooseSprite(t), "提升");

        Transform failBg = Overlay(root, "FailPanel", null, "FailBg", "TextLv=挑战失败", "TextDesctiption=升级作物再来挑战吧");
        tz.failPanel = failBg.parent.gameObject;
        Btn(failBg, "BtnGo", 0, -420, 360, 110, _ => tz.GotoStartScene(), "知道了");

        Transform successBg = Overlay(root, "NormalSuccessPanel", null, "SuccessBg", "TextLv=挑战成功",
            "TextDesctiption=你赢得了", "CoinText=0");
        tz.normalSuccessPanel = successBg.parent.gameObject;
        tz.normalSuccessCoinText = successBg.Find("CoinText").GetComponent<Text>();
        Btn(successBg, "BtnWatchVideo", 0, -300, 360, 110, t => tz.WatchVideo(t), "三倍领取");
        Btn(successBg, "BtnGo", 0, -420, 360, 110, t => tz.NormalSuccess(t), "领取");
        // Shares BtnGo's position but starts hidden.
        Btn(successBg, "BtnDouble", 0, -420, 360, 110, t => tz.WatchVideoSuccess(t), "领取", false);

        Transform normalFailBg = Overlay(root, "NormalFailPanel", null, "FailBg", "TextLv=挑战失败",
            "TextDesctiption=很遗憾，挑战失败了", "Text=升级作物再来吧", "CoinText=0");
        tz.normalFialPanel = normalFailBg.parent.gameObject;
        tz.normalFialCoinText = normalFailBg.Find("CoinText").GetComponent<Text>();
        Btn(normalFailBg, "BtnGo", 0, -420, 360, 110, t => tz.NormalFial(t), "知道了");

        tz.noconnectDialog = NoConnect(root, t => tz.CloseNoConnect(t));
        // The canvas is deactivated only after all its children and fields are set.
        root.gameObject.SetActive(false);
        return tz;
    }

    static Transform Card(Transform parent, string name, float x, string title)
    {
        // Each card sits at y 50 in the bottom panel and takes an Image, a Button and a
        // Collider2D. Its price label is the "Price/Text" child, and its Tips text starts hidden.
        Transform card = Img(parent, name, x, 50, 250, 290).transform;
        card.gameObject.AddComponent<Button>();
        card.gameObject.AddComponent<Collider2D>();
        Img(card, "Icon", 0, 70, 100, 100);
        Txt(card, "TitleText", 0, 120, 240, 40, title);
        Txt(card, "LvText", 0, 10, 240, 40, "等级1");
        Txt(Img(card, "Price", 0, -100, 220, 70).transform, "Text", 0, 0, 200, 60, "");
        Txt(card, "Tips", 0, 160, 200, 50, "升级", false);
        return card;
    }

    static PropUpgradeCrad PropCard(Transform parent, string name, float x, string title)
    {
        Transform card = Card(parent, name, x, title);
        Txt(card, "ValueText", 0, -30, 240, 40, "");
        Img(card, "Up", 90, -30, 40, 40);
        // Adds a value text and an arrow to the card, then assigns the button and background
        // sprites for the enabled and locked states.
        PropUpgradeCrad prop = card.gameObject.AddComponent<PropUpgradeCrad>();
        prop.BtnImage = Blank("btn");
        prop.unableBtnImage = Blank("btnUnable");
        prop.bg = Blank("cardBg");
        prop.unableBg = Blank("cardBgLocked");
        return prop;
    }

    static Transform BuffCard(Transform parent, string name, float x, string title, string buffName, SpriteController helper)
    {
        PropUpgradeCrad prop = PropCard(parent, name, x, title);
        prop.buffName = buffName;
        // The hidden WatchVideo overlay sits at the same spot as Price. The Sprite badge also
        // starts hidden.
        Txt(Img(prop.transform, "WatchVideo", 0, -100, 220, 70, false).transform, "Text", 0, 0, 200, 60, "解锁");
        prop.buffSprite = Img(prop.transform, "Sprite", -90, 70, 60, 60, false).gameObject;
        prop.spriteIcon = helper.gameObject;
        return prop.transform;
    }

    static SpriteController Helper(Transform ui, Transform aiRoot, string spriteName, string name, float y, float figureX)
    {
        // Makes a left-side button at the given height. The same name is used for its figure under
        // AiRoot, placed at figureX.
        Transform btn = Btn(ui, name, -460, y, 130, 130, null);
        SpriteController sc = btn.gameObject.AddComponent<SpriteController>();
        sc.spriteName = spriteName;
        btn.GetComponent<Button>().onClick.AddListener(sc.OpenPanel);
        sc.lightImage = Img(btn, "Light", 0, 0, 150, 150);
        sc.lightImage.color = new Color(1, 1, 1, 0);
        sc.countDownText = Txt(Make(btn, "CountDown", 0, -80, 130, 40, false), "Text", 0, 0, 130, 40, "");
        Img(btn, "Image", 50, 50, 40, 40, false);

        // The figure sits at y 330 under AiRoot and starts inactive.
        Transform figure = Make(aiRoot, name, figureX, 330, 0, 0, false);
        Img(figure, "Figure", 0, 0, 80, 80).gameObject.AddComponent<SpriteLerp>();
        sc.spriteObj = figure.gameObject;

        // A hidden full-screen panel; a click on its background closes it.
        sc.panel = Img(ui, name + "Panel", 0, 0, 1080, 1920, false).transform;
        sc.panel.gameObject.AddComponent<Button>().onClick.AddListener(sc.SpritePanelClickClose);
        sc.bg = Texts(Img(sc.panel, "Bg", 0, 40, 900, 1100).transform, "TitleText=解锁小精灵", "Tips=看一段视频永久解锁",
            "PriceText", "Text=自动采集", "Text (1)=首次解锁自动采集10分钟");
        // Both cards start at zero scale.
        sc.bg.localScale = Vector3.zero;
        Btn(sc.bg, "UnlockBtn", 0, -420, 360, 110, _ => sc.UnlockSprite(), "解锁");
        sc.workbg = Texts(Img(sc.panel, "WorkBg", 0, 40, 900, 1100).transform, "TitleText=小精灵", "Text=熟练度",
            "Text (1)=永久能力", "PriceText", "StateText", "DesText", "TimePick", "TimePick/Text=00:00:00", "TimePick/Text2");
        sc.workbg.localScale = Vector3.zero;
        Transform pips = Make(sc.workbg, "SensibilityRoot", 0, -200, 400, 50);
        // Pip i sits at -160 + 80*i, and the count is (int)SensibilityType.full. With five pips
        // they span -160 to 160.
        for (int i = 0; i < (int)SensibilityType.full; i++)
            Img(pips, "Pip" + i, -160 + 80 * i, 0, 50, 50, false);
        // OKBtn, WorkBtn and RestBtn share one spot, and only WorkBtn starts active.
        Btn(sc.workbg, "OKBtn", 0, -420, 360, 110, t => sc.ClosePanel(t), "确定", false);
        Btn(sc.workbg, "WorkBtn", 0, -420, 360, 110, t => sc.WorkSprite(t), "开始工作");
        Btn(sc.workbg, "RestBtn", 0, -420, 360, 110, t => sc.Rest(t), "去休息", false);
        sc.closeBtn = Btn(sc.panel, "BtnClose", 400, 560, 100, 100, t => sc.ClosePanel(t), "X");
        return sc;
    }

    static void Buff(Transform ui, string name, string buffName, float y, string label, Action<BuffDouble, Transform> click)
    {
        Transform btn = Btn(ui, name, 460, y, 130, 130, null);
        BuffDouble buff = btn.gameObject.AddComponent<BuffDouble>();
        buff.buffName = buffName;
        // The callback chosen by the caller receives the BuffDouble component and the button's
        // transform.
        btn.GetComponent<Button>().onClick.AddListener(() => click(buff, btn));
        buff.lightImage = Img(btn, "Light", 0, 0, 150, 150);
        buff.lightImage.color = new Color(1, 1, 1, 0);
        Txt(btn, "Text", 0, 20, 130, 40, label);
        buff.textTime = Txt(btn, "TimeText", 0, -40, 130, 40, "");
    }

    static Text Proficiency(Transform parent, string name, float y, out Transform pips)
    {
        // A row with an icon, a value text and a pip holder; pips are laid out as in Helper.
        Transform row = Make(parent, name, 0, y, 800, 160);
        Img(row, "Icon", -320, 0, 100, 100);
        Text value = Txt(row, "Text", 0, 40, 500, 50, "");
        pips = Make(row, "Pips", 0, -30, 400, 50);
        for (int i = 0; i < (int)SensibilityType.full; i++)
            Img(pips, "Pip" + i, -160 + 80 * i, 0, 50, 50, false);
        return value;
    }

    static Text ProficiencyToggle(ToggleGroup group, string name, float y, string label, bool on, out Transform pips)
    {
        Image image = Img(group.transform, name, 0, y, 800, 200);
        Toggle toggle = image.gameObject.AddComponent<Toggle>();
        // Joining the group is what keeps only one proficiency toggle on at a time.
        toggle.group = group;
        toggle.isOn = on;
        Img(image.transform, "Background", -350, 0, 60, 60);
        Img(image.transform, "Icon", -250, 0, 100, 100);
        Txt(image.transform, "Label", 50, 60, 400, 50, label);
        Txt(image.transform, "FullText", 300, 60, 150, 50, "满级", false);
        Text value = Txt(image.transform, "ValueText", 50, 0, 400, 50, "");
        pips = Make(image.transform, "Pips", 50, -60, 400, 50);
        for (int i = 0; i < (int)SensibilityType.full; i++)
            Img(pips, "Pip" + i, -160 + 80 * i, 0, 50, 50, false);
        return value;
    }

    static Transform Switch(Transform parent, string rootName, float y, string label, string name, Action click)
    {
        Transform row = Make(parent, rootName, 0, y, 800, 120);
        Txt(row, "Text", -250, 0, 250, 60, label);
        // The caller's action ignores the transform. "On" sits at +50 and "Off" at -50, and the
        // Pick knob starts at -33.
        Transform toggle = Btn(row, name, 150, 0, 240, 90, _ => click());
        Txt(Make(toggle, "On", 50, 0, 100, 80), "Text", 0, 0, 100, 80, "开");
        Txt(Make(toggle, "Off", -50, 0, 100, 80), "Text", 0, 0, 100, 80, "关");
        Img(toggle, "Pick", -33, 0, 80, 80);
        return toggle;
    }

    static Transform NoConnect(Transform parent, Action<Transform> close)
    {
        // Returns the hidden panel; its OK button passes its own transform to the close action.
        Transform bg = Overlay(parent, "NoConnectDialog", null, "NoNetBg", "Text=网络错误", "Text (1)=广告加载失败，请稍后再试",
            "Text (2)=提示：请检查网络连接");
        Btn(bg, "BtnGo", 0, -420, 300, 100, close, "确定");
        return bg.parent;
    }

    static Transform Dialog(UICanvas ui, string name, params string[] texts)
    {
        // A hidden card under dialogPanel. Its close button passes the card's own GameObject to
        // CloseDialogPanel.
        Transform dialog = Texts(Img(ui.dialogPanel, name, 0, 40, 900, 1100, false).transform, texts);
        Btn(dialog, "BtnClose", 400, 500, 100, 100, _ => ui.CloseDialogPanel(dialog.gameObject), "X");
        return dialog;
    }

    /// <summary>A hidden full-screen panel (a click on it runs onBackground, if any) holding a card scaled to zero.</summary>
    static Transform Overlay(Transform parent, string name, Action onBackground, string cardName, params string[] texts)
    {
        // The panel starts inactive. Without onBackground it has no Button, so clicks on it do
        // nothing.
        Transform panel = Img(parent, name, 0, 0, 1080, 1920, false).transform;
        if (onBackground != null)
            panel.gameObject.AddComponent<Button>().onClick.AddListener(() => onBackground());
        // The card sits 40 above centre at 900x1100.
        Transform card = Texts(Img(panel, cardName, 0, 40, 900, 1100).transform, texts);
        card.localScale = Vector3.zero;
        return card;
    }

    /// <summary>Stacks Texts down a card: "Name=text", "Name" (empty), "Holder/Name" inside a holder; a bare "Holder" that others name first is a plain object.</summary>
    static Transform Texts(Transform card, params string[] specs)
    {
        // Slots start at y 440 and step down 90 for each Text. Holders take no slot.
        float y = 440;
        foreach (string spec in specs)
        {
            string[] pair = spec.Split('=', 2);
            // A holder must come before its children, because card.Find looks it up when each
            // child is reached.
            if (pair.Length == 1 && specs.Any(s => s.StartsWith(spec + "/")))
            {
                Make(card, spec, 0, 0);
                continue;
            }
            int slash = pair[0].LastIndexOf('/');
            Transform parent = slash < 0 ? card : card.Find(pair[0].Substring(0, slash));
            Txt(parent, pair[0].Substring(slash + 1), 0, y, 800, 70, pair.Length > 1 ? pair[1] : "");
            y -= 90;
        }
        return card;
    }

    /// <summary>
    /// A full-screen root centred at (540, 960), so its children's local x and y are offsets from
    /// the screen centre.
    /// </summary>
    static Transform Root(string name, int layer = UILayer)
    {
        Transform root = Make(null, name, 540, 960, 1080, 1920);
        root.gameObject.layer = layer;
        return root;
    }

    /// <summary>A new object under parent at local x, y (screen units) with a hit size; it takes the parent's layer (UI for roots).</summary>
    static Transform Make(Transform parent, string name, float x, float y, float w = 0, float h = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Takes the parent's layer, or the UI layer when there is no parent.
        go.layer = parent ? parent.gameObject.layer : UILayer;
        if (parent)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        // Deactivated last, after position and size are set.
        if (!active)
            go.SetActive(false);
        return go.transform;
    }

    static Image Img(Transform parent, string name, float x, float y, float w, float h, bool active = true)
    {
        Image image = Make(parent, name, x, y, w, h, active).gameObject.AddComponent<Image>();
        // Each image's sprite is named after its object.
        image.sprite = Blank(name);
        return image;
    }

    static Text Txt(Transform parent, string name, float x, float y, float w, float h, string text, bool active = true)
    {
        Text label = Make(parent, name, x, y, w, h, active).gameObject.AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A button (Image + Button) whose click passes the button's own transform; a label makes a "Text" child.</summary>
    static Transform Btn(Transform parent, string name, float x, float y, float w, float h, Action<Transform> click,
        string label = null, bool active = true)
    {
        Transform t = Img(parent, name, x, y, w, h, active).transform;
        Button button = t.gameObject.AddComponent<Button>();
        // The closure captures t, so the listener passes the button's own transform.
        if (click != null)
            button.onClick.AddListener(() => click(t));
        if (label != null)
            Txt(t, "Text", 0, 0, w, h, label);
        return t;
    }

    static Slider Bar(Transform parent, string name, float x, float y, float w, float h, float max)
    {
        Slider slider = Img(parent, name, x, y, w, h).gameObject.AddComponent<Slider>();
        slider.minValue = 0;
        slider.maxValue = max;
        slider.value = 0;
        return slider;
    }

    static Sprite[] Sprites(string name, int count)
    {
        // Names run from name0 to name(count-1); for example, ("knife", 3) gives knife0, knife1
        // and knife2.
        return Enumerable.Range(0, count).Select(i => Blank(name + i)).ToArray();
    }

    static Sprite Blank(string name)
    {
        return new Sprite(name);
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip(name);
    }
}
