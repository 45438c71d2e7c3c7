/*
 * Runs one poem-reconstruction board in a Unity scene. Blanks are built per sentence, a
 * difficulty-dependent share is preset as correct, and the remaining blocks are rearranged so none
 * starts in the blank it came from. Players select two blocks; handleExchange animates the swap,
 * then ExchangeCallBack locks every blank whose block now matches, expanding through magic block
 * effects, and uses up one step. Start styles the scene and calls init, which clears the previous
 * board, calls createTimu and restarts the one-second OnTime timer that drives timed prizes. Paid
 * actions deduct from UserData.g_money and refresh the top panel through updateInfo; a finished
 * board plays finishEffect and a finish dialog, and running out of steps shows a fail dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class Timu : MonoBehaviour
{
    private void Start ()
    {
        // Mode styling runs before init so the background and music are set before the board is
        // built; bReset true makes the OK blanks, option layout and magic blocks all freshly
        // generated.
        initByTimuMode();

        init( UserData.g_currTimuPara.timuID, UserData.g_timuDefaultDiffLevel, true );

        if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHSB )
        {
            // The help box appears only when no entry of the current SHSB gather is finished, 1.5
            // s after Start.
            if( UserDBHandler.getFinishedSHSBGatherNum( UserData.g_shsbcurrGather ) == 0 )
            {
                Invoke( "showHelp", 1.5f );
            }
        }

        if( Global.g_bTestMode )
        {
            // Test mode calls AutoTest every second after a 2 s delay; AutoTest cancels this
            // itself once no option blocks remain.
            InvokeRepeating( "AutoTest", 2, 1.0f );
        }
    }

    private void showHelp() {
        CommonUI.showMessageBoxSure( "玩法简单：选中方块两两交换，把诗词组合完整。查看每一句的译文提示可以帮助您推测不熟悉的诗句。",
                                     sureHandler );
    }

    /// <summary>
    /// Each tick clicks the first remaining option block and then calls answerClick, which charges
    /// 5 and resolves whatever block is first in m_selectedBlockList.
    /// </summary>
    private void AutoTest()
    {
        List<GameObject> optionBlockList = getOptionBlockList();
        if( optionBlockList.Count == 0 )
        {
            CancelInvoke( "AutoTest" );
            return;
        }

        optionBlockList[ 0 ].GetComponent<Block>().OnClick();
        answerClick();      // autotest for help money
    }

    /// <summary>
    /// Only asks for confirmation; the charge of 10 and the rebuild happen in reStart if the player
    /// confirms, and cancelDlg does nothing.
    /// </summary>
    public void reStartClick()
    {
        Global.g_playSound( "btn_click" );

        CommonUI.showMessageBoxYesOrNo( "重新来一次需要花费 10 文。", reStart, cancelDlg );
    }

    public void onStudyClick()
    {
        Global.g_playSound( "btn_click" );

        CommonUI.showMessageBoxYesOrNo( "学习研究需要花费 10 文。", study, cancelDlg );
    }

    /// <summary>
    /// Checks the balance inline rather than through handleSpendMoney, so the toast sits at the
    /// fixed point (0, 2, 0). With 10 or more it deducts, refreshes the panel and opens the detail
    /// window for the current board's poem.
    /// </summary>
    public void study()
    {
        if( UserData.g_money - 10 >= 0 )
        {
            UserData.addMoney( -10 );
            showSpendToast( 10, new Vector3( 0, 2.0f, 0 ) );
            updateInfo();

            PoemDetailWin poemDetailWin = Global.g_createPrefabWnd( "poemDetailWin" ).GetComponent<PoemDetailWin>();
            poemDetailWin.showPoem( UserData.g_currTimu.m_shichi.m_poemInfo, true );            
        }
        else
        {
            showToast( "钱财不够", new Vector3( 0, 2.0f, 0 ) );
        }
    }

    /// <summary>
    /// Same balance rule as study; on success it rebuilds with bReset false, so createTimu reuses
    /// the stored OK blanks, option layout and magic block assignment and the player gets the same
    /// starting board again.
    /// </summary>
    public void reStart()
    {
        if( UserData.g_money - 10 >= 0 )
        {
            UserData.addMoney( -10 );
            showSpendToast( 10, new Vector3( 0, 2.0f, 0 ) );
            updateInfo();

            init( UserData.g_currTimuPara.timuID, m_timuDiff, false );
        }
        else
        {
            showToast( "钱财不够", new Vector3( 0, 2.0f, 0 ) );
        }
    }

    private void cancelDlg()
    {

    }

    /// <summary>
    /// Steps difficulty up one level, EASY to MEDIUM and MEDIUM to HARD, while HARD stays HARD. It
    /// costs nothing and passes bReset true, so a new set of OK blanks and a new layout are
    /// generated.
    /// </summary>
    public void reStartMoreDiff()
    {
        TIMU_DIFF newDiff = m_timuDiff;
        if( m_timuDiff == TIMU_DIFF.DIFF_EASY )
        {
            newDiff = TIMU_DIFF.DIFF_MEDIUM;
        }
        else if( m_timuDiff == TIMU_DIFF.DIFF_MEDIUM )
        {
            newDiff = TIMU_DIFF.DIFF_HARD;
        }

        init( UserData.g_currTimuPara.timuID, newDiff, true );
    }

    /// <summary>
    /// Modes other than these three leave the current music playing; SHANGXI uses the same track as
    /// FEIHUA.
    /// </summary>
    private void initBgMusic()
    {
        if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA )
        {
            Global.g_playBGMusic( "bg_feihua" );
        }
        else if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHSB )
        {
            Global.g_playBGMusic( "bg_shsb" );
        }
        else if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHANGXI )
        {
            Global.g_playBGMusic( "bg_feihua" );
        }
    }

    /// <summary>
    /// Each branch loads a per-mode background sprite by Resources path. FEIHUA also dims the top
    /// panel to alpha 125 of 255 and hides ef_bg, SHSB hides particle_feihua, and SHANGXI hides
    /// ef_bg.
    /// </summary>
    private void initByTimuMode() {
        // init by timu mode: bg and bg music
        if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA )
        {
            GameObject.Find( "Canvas/BG" ).GetComponent<Image>().sprite = Resources.Load<Sprite>( "pic/feihuaBG" );
            GameObject.Find( "Canvas/BG/topPanel" ).GetComponent<Image>().color = new Color32( 5, 5, 5, 125 );
            GameObject.Find( "Canvas/ef_container/ef_bg" ).SetActive( false );
        }
        else if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHSB )
        {
            GameObject.Find( "Canvas/BG" ).GetComponent<Image>().sprite = Resources.Load<Sprite>( "pic/shsbBG" );

            GameObject.Find( "particle_feihua" ).SetActive( false );
        }
        else if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHANGXI )
        {
            GameObject.Find( "Canvas/BG" ).GetComponent<Image>().sprite = Resources.Load<Sprite>( "pic/shangxiBG" );
            GameObject.Find( "Canvas/ef_container/ef_bg" ).SetActive( false );
        }
        initBgMusic();
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// The cast applies to the height before the division, so this is integer arithmetic: a
    /// mainRect 901 units tall gives 901 / 2 - 50 = 400.
    /// </summary>
    public int getStartPosY()
    {
        return (int)gameObject.transform.Find( "mainRect" ).GetComponent<RectTransform>().rect.height / 2 - 50;
    }

    /// <summary>
    /// Builds the whole board. Every list is emptied first because init has just destroyed the
    /// previous board's objects. When bReset is false the saved index lists are reused, which lines
    /// up only if the same poem yields the same number of blanks in the same order.
    /// </summary>
    private void createTimu( string timuID, TIMU_DIFF diffLevel, bool bReset )
    {
        m_sentenceList.Clear();
        m_lineList.Clear();
        m_blankList.Clear();
        m_selectedBlockList.Clear();
        m_readyChangeToOkList.Clear();

        // An ID of "0" shows a notice and returns here, leaving m_bushu and the saved index lists
        // from any earlier board as they were.
        if( timuID == "0" )         // no timu available
        {
            CommonUI.showMessageBoxSure( "题目还未更新完成，尽请期待！", sureHandler );
            return;
        }

        m_shichi.parseFromDB( timuID );

        // create sentence, each sentence has N line.
        for( int i = 0; i < m_shichi.m_rawSentenceList.Count; ++i )
        {
            // One Sentence prefab per raw sentence, parented under mainRect and named sentence0,
            // sentence1 and so on. Its position and sizeDelta are zeroed before Sentence.init
            // receives the start line index, line array, matching explanation and longest line
            // length.
            GameObject justSentence = GameObject.Instantiate( Resources.Load( "prefabs/scpp/Sentence" ) ) as GameObject;
            justSentence.transform.parent = gameObject.transform.Find( "mainRect" );
            justSentence.transform.localScale = Vector3.one;
            justSentence.transform.localPosition = Vector3.zero;
            justSentence.GetComponent<RectTransform>().sizeDelta = new Vector2( 0, 0 );
            justSentence.name = string.Format( "sentence{0}", i );

            Sentence sc = justSentence.transform.GetComponent<Sentence>();
            sc.init( m_shichi.m_rawSentenceList[ i ].startLineIndex,
                     m_shichi.m_rawSentenceList[ i ].lineArr,
                     m_shichi.m_explainSentenceList[ i ],
                     m_shichi.m_maxLineStrLen );

            m_sentenceList.Add( justSentence );
        }

        //控制挖掉空格的个数
        List<GameObject> okBlankList = genOkBlankList( diffLevel,bReset );
        List<GameObject> optBlankList = new List<GameObject>();
        for( int i = 0; i < m_blankList.Count; i++ )
        {
            if( okBlankList.Contains( m_blankList[i] ) )
            {
                m_blankList[ i ].GetComponent<Blank>().setStatus( Blank.BLANK_STATE.OK );
            }
            else
            {
                m_blankList[ i ].GetComponent<Blank>().setStatus( Blank.BLANK_STATE.OPTION );
                optBlankList.Add( m_blankList[ i ] );
            }
        }

        int optionCount = optBlankList.Count;
        // The layout is regenerated on a reset or when none was saved yet; otherwise reStart
        // reuses the previous permutation.
        if( bReset || m_optBlankIndexList.Count == 0 )
        {
            m_optBlankIndexList = genOptBlankListIndex( optionCount );
        }


        // Blocks are collected first and moved in a second loop, because moving while collecting
        // would let Find("block") on a later blank pick up a block that had already been moved in.
        List<GameObject> _optionList = new List<GameObject>();
        for( int i = 0; i < optionCount; i++ )
        {
            GameObject justblock = optBlankList[ i ].transform.Find( "block" ).gameObject;
            _optionList.Add( justblock );
        }

        // Block i goes to option blank m_optBlankIndexList[i], and since that list has no fixed
        // point, no block stays where it started. Example with 3 options and [2, 0, 1]: block 0
        // moves to blank 2, block 1 to blank 0, block 2 to blank 1.
        for( int i = 0; i < _optionList.Count; i++ )
        {
            int optIndex = m_optBlankIndexList[ i ];
            _optionList[ i ].transform.parent = optBlankList[ optIndex ].transform;
            _optionList[ i ].transform.localPosition = Vector3.zero;
        }

        // The result is ignored here; the call runs checkBlankAndBlock on every blank once the
        // layout is set.
        checkTimu();

        //魔法方块
        List<GameObject> optionBlockList = getOptionBlockList();
        // Magic assignments are regenerated only on a reset; on reStart the saved types and
        // positions are reapplied to the new option list.
        if( bReset )
        {
            m_blockTypeList = genBlockTypeList( optionBlockList.Count );
            m_magicBlockIndexList = genMagicBlockIndexList( optionBlockList.Count );
        }

        // Type i is applied to option block m_magicBlockIndexList[i], so only the front of the
        // index list is used.
        for( int i = 0; i < m_blockTypeList.Count; i++ )
        {
            int realIndex = m_magicBlockIndexList[ i ];
            optionBlockList[ realIndex ].GetComponent<Block>().setBlockType( (Block.BLOCK_TYPE)m_blockTypeList[ i ] );
        }

        // The step allowance equals the number of option blocks at the start; each completed
        // exchange costs one step.
        m_bushu = optionBlockList.Count;
        UserData.setCurrTimu( this );

        //初始化线的动画
        for( int i = 0; i < m_lineList.Count; ++i )
        {
            Vector3 originPos = m_lineList[ i ].transform.localPosition;
            m_lineList[ i ].transform.localPosition += new Vector3( -1000, 0, 0 );
            m_lineList[ i ].transform.DOLocalMove( originPos, 0.5f + i * 0.1f );
        }

        Global.g_playSound( "begin" );
    }

    /// <summary>
    /// Resets in a fixed order. The old OnTime timer is cancelled so restarts never stack two
    /// timers, both mainRects are emptied, and the prize, stored prize code and real title are
    /// cleared before the new board is built.
    /// </summary>
    private void init( string timuID, TIMU_DIFF diffLevel, bool bReset )
    {
        m_timuDiff = diffLevel;

        CancelInvoke( "OnTime" );

        Global.cleanChildrenObj( gameObject.transform.Find( "mainRect" ).gameObject );
        Global.cleanChildrenObj( GameObject.Find( "Canvas/BG/miscPanel/mainRect" ) );

        GameObject.Find( "Canvas/prize_container/prize_item" ).SetActive( false );
        m_tmpGotPrizeCode = "";

        gameObject.transform.Find( "titleRect/realTitle" ).gameObject.SetActive( false );
        initBgMusic();

        createTimu( timuID, m_timuDiff,bReset );

        // The timer restarts and the counter goes back to 0, so the fifth-second prize check in
        // OnTime applies to the new board.
        InvokeRepeating( "OnTime", 0.0f, 1.0f );
        m_timeCounter = 0;

        // m_bushu was just set by createTimu, so this must follow that call.
        m_currBushu = m_bushu;
        updateInfo();
    }

    private void OnTime()
    {
        // Paused seconds are not counted, so pausing delays the prize second instead of skipping
        // it.
        if( Global.g_onTimePause )
        {
            return;
        }

        m_timeCounter += 1;

        bool calcPrize = false;
        // Prizes are considered only on easy SHSB boards, or on FEIHUA boards while the running
        // data marks the FEIHUA timu unfinished.
        if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHSB && m_timuDiff == TIMU_DIFF.DIFF_EASY )
        {
            calcPrize = true;
        }
        else if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA
            && UserData.g_runningData.bFinished_feihuaTimu == false )
        {
            calcPrize = true;
        }

        //出现奖品
        if( calcPrize && m_timeCounter == 5 && m_sentenceList.Exists( s => !s.GetComponent<Sentence>().checkFinish() ) )
        {
            // Reached once, at the fifth counted second, and only while at least one sentence is
            // unfinished; an empty code from PrizeSystem means no prize is shown.
            string code = PrizeSystem.getRandomPrize();
            if( code != "" )
            {
                GameObject prize_item = GameObject.Find( "Canvas/prize_container/prize_item" );
                prize_item.SetActive( true );
                prize_item.GetComponent<PrizeItem>().initByCode( code );
            }
        }
    }

    private void checkSentenceFinish()
    {
        checkTimu();        // 碰巧放对的格子先定下来，句子是否完成才算得准
    }

    /// <summary>
    /// Does nothing while the prize is hidden or has no related sentence. Once that sentence checks
    /// as finished, the code returned by gotByUser is kept in m_tmpGotPrizeCode.
    /// </summary>
    private void checkPrizeItem()
    {
        GameObject prize_item = GameObject.Find( "Canvas/prize_container/prize_item" );

        if( !prize_item.activeSelf )
            return;

        GameObject relatedSentence = prize_item.GetComponent<PrizeItem>().m_relatedSentence;
        if( relatedSentence != null )
        {
            Sentence sentence = relatedSentence.GetComponent<Sentence>();
            if( sentence.checkFinish() )
            {
                m_tmpGotPrizeCode = prize_item.GetComponent<PrizeItem>().gotByUser();
            }
        }
    }

    //检查题目是否完成
    private bool checkTimu()
    {
        // Does not stop at the first failure, so checkBlankAndBlock runs on every blank; an empty
        // blank list counts as complete.
        bool bAllOk = true;

        for( int i = 0; i < m_blankList.Count; i++ )
        {
            if( !m_blankList[ i ].GetComponent<Blank>().checkBlankAndBlock() )
            {
                bAllOk = false;
            }
        }

        return bAllOk;
    }

    /// <summary>
    /// Returns false if any of the first num entries holds its own index. Example: [1, 0, 2] fails
    /// at index 2, while [1, 2, 0] passes; a num of 0 passes.
    /// </summary>
    private bool randomArrIsOk( ref int[] arr, int num )
    {
        for( int i = 0; i < num; ++i )
        {
            if( arr[ i ] == i )
                return false;
        }

        return true;
    }

    /// <summary>
    /// Easy marks 60% of blanks OK, medium 30% and hard none, truncated toward zero: 10 blanks give
    /// 6 on easy and 3 on medium, and 7 blanks on easy give 4 (from 4.2). The first okCount entries
    /// of the array after Global.g_randomArr are taken, and their indices are saved in
    /// m_okBlankIndexList for a later reStart.
    /// </summary>
    private List<GameObject> genOkBlankList( TIMU_DIFF diffLevel, bool bRegen = true )
    {
        List<GameObject> retOkList = new List<GameObject>();

        if( bRegen || m_okBlankIndexList.Count == 0 )           // 只有重新选题才会重生ok list
        {
            int blankCount = m_blankList.Count;
            int okCount = 0;
            if( diffLevel == TIMU_DIFF.DIFF_EASY )
            {
                okCount = (int)( blankCount * 0.6f );
            }
            else if( diffLevel == TIMU_DIFF.DIFF_MEDIUM )
            {
                okCount = (int)( blankCount * 0.3f );
            }
            else if( diffLevel == TIMU_DIFF.DIFF_HARD )
            {
                okCount = 0;
            }

            int[] arr = new int[ blankCount ];
            for( int i = 0; i < blankCount; i++ )
            {
                arr[ i ] = i;
            }
            Global.g_randomArr( ref arr, blankCount );

            m_okBlankIndexList.Clear();
            for( int i = 0; i < okCount; i++ )
            {
                int okIndex = arr[ i ];
                m_okBlankIndexList.Add( okIndex );
                retOkList.Add( m_blankList[ okIndex ] );
            }
        }
        else
        {
            // Reuse path: rebuilds the same OK blanks from the saved indices, which assumes
            // m_blankList was rebuilt in the same order.
            for( int i = 0; i < m_okBlankIndexList.Count; ++i )
            {
                retOkList.Add( m_blankList[ m_okBlankIndexList[ i ] ] );
            }
        }

        return retOkList;
    }

    /// <summary>
    /// Starts from the identity and calls Global.g_randomArr until no entry equals its index,
    /// producing the placement permutation used by createTimu; a count of 0 returns an empty list.
    /// </summary>
    private List<int> genOptBlankListIndex( int count )
    {
        int[] arr = new int[ count ];
        for( int i = 0; i < count; i++ )
        {
            arr[ i ] = i;
        }

        while( !randomArrIsOk( ref arr, count ) )
        {
            Global.g_randomArr( ref arr, count );
        }

        return new List<int>( arr );
    }

    /// <summary>
    /// FEIHUA always gets exactly one HUA entry. Other modes get one entry per
    /// Global.TIMU_MAGIC_BLOCK_JILV option blocks by integer division, so fewer options than that
    /// divisor yield none. Integer Random.Range excludes its upper bound, so each value is 1, 2 or
    /// 3 before the cast to Block.BLOCK_TYPE.
    /// </summary>
    private List<int> genBlockTypeList( int optBlockCount )
    {
        List<int> retList = new List<int>();

        if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA )
        {
            retList.Add( (int)Block.BLOCK_TYPE.TYPE_HUA );
        }
        else
        {
            int magicCount = optBlockCount / Global.TIMU_MAGIC_BLOCK_JILV;
            for( int i = 0; i < magicCount; ++i )
            {
                retList.Add( UnityEngine.Random.Range( 1, 4 ) );
            }
        }


        return retList;
    }

    /// <summary>
    /// Index list over all options; createTimu reads only as many leading entries as there are
    /// block types.
    /// </summary>
    private List<int> genMagicBlockIndexList( int optCount )
    {
        int[] arr = new int[ optCount ];
        for( int i = 0; i < optCount; i++ )
        {
            arr[ i ] = i;
        }
        Global.g_randomArr( ref arr, optCount );

        return new List<int>( arr );
    }

    //交换两个方块的内容，但是两个blank的选中状态还保持
    private void exchangeOnly( GameObject blockObj0, GameObject blockObj1 )
    {
        // Swaps parents and world positions instantly, with no tween and without touching
        // selection or blank status; ExchangeCallBack uses it to correct blocks before they are
        // revealed as OK.
        Transform blockFatherObj0 = blockObj0.transform.parent;
        Transform blockFatherObj1 = blockObj1.transform.parent;
        Vector3 v0 = blockObj0.transform.position;
        Vector3 v1 = blockObj1.transform.position;

        blockObj0.transform.parent = blockFatherObj1;
        blockObj1.transform.parent = blockFatherObj0;
        blockObj0.transform.position = v1;
        blockObj1.transform.position = v0;
    }

    private void handleExchange( GameObject blockObj0, GameObject blockObj1 )
    {
        // The original blanks are stored first because the blocks are reparented to the Timu root
        // during flight.
        Transform oldBlankObj0 = blockObj0.transform.parent;
        Transform oldBlankObj1 = blockObj1.transform.parent;

        Vector3 v0 = blockObj0.transform.position;
        Vector3 v1 = blockObj1.transform.position;

        // Reparenting to the root and calling SetAsLastSibling draws both blocks above the board
        // while they move in world space.
        blockObj0.transform.parent = UserData.g_currTimu.gameObject.transform;
        blockObj1.transform.parent = UserData.g_currTimu.gameObject.transform;
        blockObj0.transform.SetAsLastSibling();
        blockObj1.transform.SetAsLastSibling();
        blockObj0.transform.DOMove( v1, 0.4f ); ;             // 飞机过去
        // Both tweens last 0.4 s, so the callback on the second one runs when both have landed.
        // Only then do the blocks take their new blanks and the result is evaluated.
        blockObj1.transform.DOMove( v0, 0.4f ).OnComplete(    // 飞机也回来
            () =>
            {
                blockObj0.transform.parent = oldBlankObj1;
                blockObj1.transform.parent = oldBlankObj0;
                StartCoroutine( ExchangeCallBack( oldBlankObj0.gameObject, oldBlankObj1.gameObject ) );
            } );                     
    }

    /// <summary>
    /// Resolves an exchange. Both touched blanks are tested, and a matching block, possibly
    /// expanded through magic effects by addToReadyChange, puts blanks into m_readyChangeToOkList.
    /// Each listed blank that is not yet OK is then given a block with its correct string, with
    /// each donor block claimed so it is not used twice, before all of them are marked OK after a
    /// short wait.
    /// </summary>
    private IEnumerator ExchangeCallBack( GameObject blankObj0, GameObject blankObj1 )
    {
        // Cleared here and set by addToReadyChange when a HUA effect fires; it lengthens the wait
        // below.
        m_tmpFeiHuaEffect = false;

        // 检测准备自动变成确定
        this.m_readyChangeToOkList.Clear();
        this.checkReadyChange( blankObj0 );
        this.checkReadyChange( blankObj1 );

        List<GameObject> oldExchangedObjList = new List<GameObject>();
        // A list copy of the set gives indexable access for both loops below.
        var changeList = new List<GameObject>(m_readyChangeToOkList);
        for( int i = 0; i < changeList.Count; ++i )
        {
            if( changeList[ i ].GetComponent<Blank>().m_status != Blank.BLANK_STATE.OK )
            {
                GameObject blockObj = changeList[ i ].transform.Find( "block" ).gameObject;
                string realStr = changeList[ i ].GetComponent<Blank>().m_txt;
                List<GameObject> realOptionList = getOptionBlockList();
                if( blockObj.GetComponent<Block>().m_str == realStr )
                {
                    // 原先准备换下来的block就是真实答案
                    oldExchangedObjList.Add( blockObj );
                }
                else
                {
                    // Searches the current option blocks for another block with the right string
                    // that has not been claimed yet and swaps it in instantly; if none matches,
                    // the blank keeps its block.
                    for( int j = 0; j < realOptionList.Count; j++ )
                    {
                        if( realOptionList[ j ].GetComponent<Block>().m_str == realStr 
                            && realOptionList[ j ] != blockObj
                            && !oldExchangedObjList.Contains( realOptionList[ j ] ) )
                        {
                            exchangeOnly( blockObj, realOptionList[ j ] );
                            oldExchangedObjList.Add( realOptionList[ j ] );
                            break;
                        }
                    }

                }

            }
        }

        // The wait is 0.2 s normally and 1.0 s in FEIHUA mode when a HUA effect fired during this
        // exchange.
        float hitTM = 0.2f;
        if( UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA && m_tmpFeiHuaEffect == true )
        {
            hitTM = 1.0f;
        }
        //等待一段时间 以一种更加美好的方式做准备
        yield return new WaitForSeconds( hitTM );

        // Every blank in the copied list is set OK, including any that already were.
        for( int i = 0; i < changeList.Count; i++ )
        {
            changeList[ i ].transform.DOShakeScale( 0.3f );          // 一点摇晃
            changeList[ i ].GetComponent<Blank>().setStatus( Blank.BLANK_STATE.OK );
        }

        //检查是否有组诗词完成
        checkSentenceFinish();
        checkPrizeItem();

        // One step is used per completed exchange, however many blanks turned OK.
        m_currBushu--;
        updateInfo();

        // The selection is cleared 0.2 s later.
        Invoke( "cleanSelecedBlockList", 0.2f );

        //检查是否题目完成
        if( checkTimu() )
        {
            // Completion is checked before running out of steps, so a last move that finishes the
            // board shows the finish flow even at zero steps; the finish dialog opens 5 s later.
            finishEffect();
            Invoke( "showFinishDLG", 5 );  // 欣赏动画后自己弹出
            Global.g_playSound2( "finish" );
        }
        else if( m_currBushu <= 0 )
        {
            // Reached only when the board is unfinished and the step counter is at or below zero.
            Invoke( "showFailDlg", 1.5f );
            Global.g_playSound( "fail" );
        }
    }

    /// <summary>
    /// Plays the completion visuals. The title is revealed for free, and one text item per blank,
    /// showing that blank's answer, flies from a fixed start point to the blank.
    /// </summary>
    private void finishEffect()
    {
        GameObject realTitle = GameObject.Find( "Canvas/BG/timuPanel/titleRect/realTitle" );
        Color oldColor = realTitle.GetComponent<Image>().color;
        // Only the alpha of the title image is zeroed; its RGB is kept.
        realTitle.GetComponent<Image>().color = new Color( oldColor.r, oldColor.g, oldColor.b, 0 );
        if( !realTitle.activeSelf )
        {
            showRealTitle( false );
        }

        GameObject finishTextItem = Resources.Load( "prefabs/scpp/finishTextItem" ) as GameObject; 
        Vector3 startPos = new Vector3( -5f, -1.5f, 0.0f );     // 只给克隆体，不改预制体本身

        GameObject miscMainPanel = GameObject.Find( "Canvas/BG/miscPanel/mainRect" );
        for( int i = 0; i < m_blankList.Count; i++ )
        {
            GameObject justFinishTextItem = GameObject.Instantiate( finishTextItem,
                                                                    startPos,
                                                                    Quaternion.Euler( 0, 0, 0 ),
                                                                    miscMainPanel.transform );
            justFinishTextItem.GetComponent<Text>().text = m_blankList[ i ].GetComponent<Blank>().m_txt;

            // Float Random.Range includes both ends, so each flight lasts between 1 and 3 s and
            // the characters land at different times.
            float flytime = UnityEngine.Random.Range( 1f, 3f );
            justFinishTextItem.transform.DOMove( m_blankList[ i ].transform.position, flytime );
        }
    }

    //更新界面上的数据 用户信息 + 题目提示
    public void updateInfo()
    {
        // Shown as remaining over total steps, e.g. 7/12 after five exchanges on a twelve-option
        // board.
        string bsTxt = string.Format( "步数：{0}/{1}", m_currBushu, m_bushu );
        GameObject.Find( "Canvas/BG/topPanel/userInfoRect/bushuTxt" ).GetComponent<Text>().text = bsTxt;

        GameObject.Find( "Canvas/BG/topPanel/userInfoRect/jinbi/Text" ).GetComponent<Text>().text = Global.g_coinChangeToDisplayTxt( UserData.g_money, true );
    }

    // blank & flying block, check whether it's readyy to change2ok
    private void checkReadyChange( GameObject blankObj )
    {
        // Blanks already OK are skipped, as are blanks with no child named block. A match compares
        // the block's Text child to the blank's m_txt.
        Blank theBlank = blankObj.GetComponent<Blank>();
        if( theBlank.m_status == Blank.BLANK_STATE.OK )
        {
            return;
        }

        Transform blockTrans = blankObj.transform.Find( "block" );
        if( blockTrans == null )
        {
            return;
        }

        if( blockTrans.Find( "Text" ).GetComponent<Text>().text == theBlank.m_txt )
        {
            addToReadyChange( blankObj );
        }
    }
    private bool m_tmpFeiHuaEffect = false; // for fei hua effect after something switched to OK status

    /// <summary>
    /// A non-normal block sitting in an OPTION blank triggers its effect and recurses into each
    /// blank the effect returns. HOR, VER and CROSS use getBlankByMagicType from the blank's
    /// position, and HUA uses the list from handleFeiHuaEffect. Every other case adds the blank
    /// itself to the set, where duplicates collapse.
    /// </summary>
    private void addToReadyChange( GameObject blankObj )
    {
        Block block = blankObj.transform.Find( "block" ).GetComponent<Block>();
        Block.BLOCK_TYPE blockType = block.m_type;
        Blank theBlank = blankObj.GetComponent<Blank>();

        if( blockType != Block.BLOCK_TYPE.TYPE_NORMAL && theBlank.m_status == Blank.BLANK_STATE.OPTION )
        {
            // magic blank can derive other blanks OK
            List<GameObject> magicList = new List<GameObject>();
            //处理魔法效果
            if( blockType != Block.BLOCK_TYPE.TYPE_HUA )
            {
                theBlank.handleCrossEffect( block, block.transform.position );
                magicList = getBlankByMagicType( blockType, theBlank.m_posX, theBlank.m_posY );
            }
            else
            {
                magicList = theBlank.handleFeiHuaEffect( block, block.transform.position );
                m_tmpFeiHuaEffect = true;
            }

            for( int j = 0; j < magicList.Count; j++ )
            {
                addToReadyChange( magicList[ j ] );
            }
        }
        else
        {
            m_readyChangeToOkList.Add( blankObj );
        }
    }

    //出现结束对话框
    public void showFinishDLG()
    {
        // The dialog is created, raised above its siblings and filled, then placed 1500 units
        // above centre and slid down over 0.5 s.
        GameObject finishDlg = Global.g_createPrefabWnd( "scpp/FINISH_DLG" );
        finishDlg.transform.SetAsLastSibling();
        finishDlg.GetComponent<FinishDLG>().displayInfo();

        finishDlg.transform.localPosition = Vector3.zero + new Vector3( 0, 1500f, 0 );

        finishDlg.transform.DOLocalMove( Vector3.zero, 0.5f );
    }

    //添加选中方块到列表当中
    public void addToSelectedBlockList( Block bl )
    {
        // The second selection starts the exchange, and the list is emptied later by
        // cleanSelecedBlockList. A third add before that cleanup only plays the select sound.
        m_selectedBlockList.Add( bl );
        string soundName = "";
        if( m_selectedBlockList.Count == 2 )
        {
            handleExchange( m_selectedBlockList[ 0 ].gameObject, m_selectedBlockList[ 1 ].gameObject );
            soundName = "exchange";
        }
        else
        {
            soundName = "select";
        }
        Global.g_playSound( soundName );
    }

    // 从选中列表当中，删除,用于hide
    public void removeFromSelectedBlockList( Block bl )
    {
        // Removing a block that is not in the list leaves the list unchanged.
        m_selectedBlockList.Remove( bl );
    }

    /// <summary>
    /// Resets each selected block's selection state before emptying the list.
    /// </summary>
    private void cleanSelecedBlockList()
    {
        for( int i = 0; i < m_selectedBlockList.Count; i++ )
        {
            m_selectedBlockList[ i ].setSelStatus( Block.SEL_STATUS.SEL_NO );
        }

        m_selectedBlockList.Clear();
    }

    // 提示正确的词组
    public void onRealTitleClick()
    {
        // 真实的词组开关 付费
        showRealTitle( true );
    }

    /// <summary>
    /// With bMoney true it charges 2 next to the tip button and stops if the balance is short;
    /// finishEffect passes false to reveal the title for free. Once the title is visible it is not
    /// animated again.
    /// </summary>
    public void showRealTitle( bool bMoney )
    {
        if( bMoney )
        {
            int costValue = 2;
            if( !handleSpendMoney( costValue, gameObject.transform.Find( "titleRect/titleTipBtn" ).transform.position ) )
            {
                return;
            }
        }

        GameObject realTitle = gameObject.transform.Find( "titleRect/realTitle" ).gameObject;
        if( !realTitle.activeSelf )
        {
            realTitle.SetActive( true );
            gameObject.transform.Find( "titleRect/tipTxt" ).gameObject.SetActive( false );

            realTitle.transform.Find( "title" ).GetComponent<Text>().text = m_shichi.m_title;
            // The author line is the author followed by the dynasty in full-width parentheses.
            realTitle.transform.Find( "author" ).GetComponent<Text>().text = string.Format( "{0}（{1}）", m_shichi.m_author, m_shichi.m_dynasty );

            Vector3 originPos = realTitle.transform.localPosition;
            realTitle.transform.localPosition += new Vector3( -1000, 0, 0 );
            realTitle.transform.DOLocalMove( originPos, 0.5f );
        }
    }

    /// <summary>
    /// Collects the block child of every OPTION blank in m_blankList order; the result is empty
    /// once all blanks are OK.
    /// </summary>
    public List<GameObject> getOptionBlockList()
    {
        List<GameObject> retOptionList = new List<GameObject>();
        for( int i = 0; i < m_blankList.Count; i++ )
        {
            if( m_blankList[ i ].GetComponent<Blank>().m_status == Blank.BLANK_STATE.OPTION )
            {
                GameObject optionBlock = m_blankList[ i ].transform.Find( "block" ).gameObject;
                retOptionList.Add( optionBlock );
            }
        }

        return retOptionList;
    }

    /// <summary>
    /// HOR matches the same m_posY, VER the same m_posX and CROSS either one; other types yield an
    /// empty list. The source blank matches its own position, so it is included when it is in
    /// m_blankList. The HashSet pass drops repeated objects, but its order is not guaranteed to
    /// follow m_blankList.
    /// </summary>
    public List<GameObject> getBlankByMagicType( Block.BLOCK_TYPE t, int posX, int posY )
    {
        List<GameObject> retList = new List<GameObject>();

        for( int i = 0; i < m_blankList.Count; i++ )
        {
            GameObject blankObj = m_blankList[ i ];
            if( t == Block.BLOCK_TYPE.TYPE_HOR )
            {
                if( m_blankList[ i ].GetComponent<Blank>().m_posY == posY )
                {
                    retList.Add( blankObj );
                }
            }
            else if( t == Block.BLOCK_TYPE.TYPE_VER )
            {
                if( m_blankList[ i ].GetComponent<Blank>().m_posX == posX )
                {
                    retList.Add( blankObj );
                }

            }
            else if( t == Block.BLOCK_TYPE.TYPE_CROSS )
            {
                if( m_blankList[ i ].GetComponent<Blank>().m_posX == posX
                    || m_blankList[ i ].GetComponent<Blank>().m_posY == posY )
                {
                    retList.Add( blankObj );
                }
            }
        }

        HashSet<GameObject> tmpSet = new HashSet<GameObject>( retList );
        retList = new List<GameObject>( tmpSet );
        return retList;
    }

    //显示失败界面
    private void showFailDlg()
    {
        // Uses the same slide-in as the finish dialog: 1500 units above centre, down over 0.5 s.
        GameObject failDlg = Global.g_createPrefabWnd( "scpp/FAIL_DLG" );
        failDlg.transform.SetAsLastSibling();
        failDlg.GetComponent<FailDLG>().displayInfo();

        failDlg.transform.localPosition = Vector3.zero + new Vector3( 0, 1500f, 0 );
        failDlg.transform.DOLocalMove( Vector3.zero, 0.5f );
    }

    /// <summary>
    /// Paid hint that gives the first selected block's blank its correct block. It requires a
    /// selection, charges 5 through handleSpendMoney, then finds the first OPTION blank holding a
    /// block whose m_str equals the selected blank's m_txt. Unlike an exchange, it does not use a
    /// step.
    /// </summary>
    public void answerClick()
    {
        Global.g_playSound( "btn_click" );

        //第一个选择到的必须是光标
        if( m_selectedBlockList.Count == 0 )
        {
            Vector3 toastPos = new Vector3( 0, 2.4f, 0 );
            showToast( "请先选择一个位置", toastPos );
            return;
        }

        int costValue = 5;
        if( !handleSpendMoney( costValue, gameObject.transform.Find( "toolRect/tipBtn" ).transform.position ) )
        {
            return;
        }

        Global.g_playSound( "hit" );

        GameObject blankObj = m_selectedBlockList[ 0 ].transform.parent.gameObject;

        string blankStr = blankObj.GetComponent<Blank>().m_txt;
        GameObject blockObj = null;
        for( int i = 0; i < m_blankList.Count; i++ )
        {
            if( m_blankList[ i ].GetComponent<Blank>().m_status == Blank.BLANK_STATE.OPTION )
            {
                string blockTxt = m_blankList[ i ].transform.Find( "block" ).GetComponent<Block>().m_str;
                if( blockTxt == blankStr )
                {
                    blockObj = m_blankList[ i ].transform.Find( "block" ).gameObject;
                    break;
                }

            }
        }

        if( blockObj != null )
        {
            GameObject old_blockObj = blankObj.transform.Find( "block" ).gameObject;

            //交换下父节点
            Transform old_blockObjFather = old_blockObj.transform.parent;
            // Parents are swapped directly. The selected blank is marked OK at once, while the
            // displaced block tweens over 0.5 s to the matching block's position.
            old_blockObj.transform.parent = blockObj.transform.parent;
            blockObj.transform.parent = old_blockObjFather;
            Vector3 v1 = blockObj.transform.position;

            old_blockObj.transform.SetAsLastSibling();

            blankObj.GetComponent<Blank>().setStatus( Blank.BLANK_STATE.OK );
            old_blockObj.GetComponent<Block>().setSelStatus( Block.SEL_STATUS.SEL_NO );

            // 爆炸效果放在方块处，以突出显示方块真相
            Effect.createBomb_Ef( blankObj.transform.position );
            blankObj.transform.DOShakeScale( 1.5f, 2f );
            old_blockObj.transform.DOMove( v1, 0.5f ).OnComplete( () =>
            {
                // The selection is cleared in the callback. Completion is checked here, but
                // running out of steps is not.
                m_selectedBlockList.Clear();

                //检查是否题目完成
                if( checkTimu() )
                {
                    finishEffect();
                    Invoke( "showFinishDLG", 5 );  // 欣赏动画后自己弹出
                    Global.g_playSound2( "finish" );
                }
            } );
        }

    }

    /// <summary>
    /// Refuses when the balance would go negative: with 4 and a spend of 5, 4 - 5 = -1 shows the
    /// short-of-money toast 0.5 units left of the given position. Otherwise it deducts, shows the
    /// spend toast there, refreshes the panel and returns true.
    /// </summary>
    public bool handleSpendMoney( int spend, Vector3 spendToastPos )
    {
        if( UserData.g_money - spend < 0 )
        {
            showToast( "钱财不够", spendToastPos + new Vector3( -0.5f, 0, 0 ) );
            return false;
        }

        UserData.addMoney( -spend );
        showSpendToast( spend, spendToastPos );
        updateInfo();

        return true;
    }

    /// <summary>
    /// Toast text rises 150 local units over 3 s; spend toasts rise 100 over 1 s and play the money
    /// sound.
    /// </summary>
    void showToast( string txt, Vector3 pos )
    {
        GameObject toast = GameObject.Instantiate( Resources.Load( "prefabs/toast" ) as GameObject,
                                                   pos,
                                                   Quaternion.Euler( 0, 0, 0 ),
                                                   GameObject.Find( "Canvas/toastPanel" ).transform );
        toast.GetComponent<ToastHandler>().m_str = txt;

        toast.transform.DOLocalMoveY( toast.transform.localPosition.y + 150, 3.0f );
    }

    void showSpendToast( int spend, Vector3 pos )
    {
        GameObject toast = GameObject.Instantiate( Resources.Load( "prefabs/spendToast" ) as GameObject,
                                                   pos,
                                                   Quaternion.Euler( 0, 0, 0 ),
                                                   GameObject.Find( "Canvas/toastPanel" ).transform );
        toast.GetComponent<SpendToast>().m_spend = spend;

        toast.transform.DOLocalMoveY( toast.transform.localPosition.y + 100, 1.0f );

        Global.g_playSound( "money" );
    }

    private void sureHandler()
    {

    }

    public List<GameObject> m_sentenceList = new List<GameObject>();
    public List<GameObject> m_lineList = new List<GameObject>();
    public List<GameObject> m_blankList = new List<GameObject>();
    public List<Block> m_selectedBlockList = new List<Block>();
    /// <summary>
    /// A set, so a blank reached by several magic effects is queued only once.
    /// </summary>
    private HashSet<GameObject> m_readyChangeToOkList = new HashSet<GameObject>();
    public Shici m_shichi = new Shici();
    public int m_timeCounter;
    public int m_bushu;
    /// <summary>
    /// Steps left; set to m_bushu in init and reduced by one per exchange.
    /// </summary>
    public int m_currBushu;
    public TIMU_DIFF m_timuDiff;

    /// <summary>
    /// Indices into m_blankList, kept so reStart can rebuild the same OK blanks.
    /// </summary>
    private List<int> m_okBlankIndexList = new List<int>();         //不出题目的 对
    /// <summary>
    /// Permutation with no fixed point: option block i is placed in the option blank at entry i.
    /// </summary>
    private List<int> m_optBlankIndexList = new List<int>();        //出题目的 对
    /// <summary>
    /// Each entry pairs with the entry at the same index in m_magicBlockIndexList.
    /// </summary>
    private List<int> m_blockTypeList = new List<int>();
    private List<int> m_magicBlockIndexList = new List<int>();

    /// <summary>
    /// Cleared on each init and set when a prize's sentence is completed.
    /// </summary>
    public string m_tmpGotPrizeCode = "";
}
