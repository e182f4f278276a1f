/*
 * Shows a bar of resource counters (diamond, vit, dungeon vit, gold) for whichever tracked UI form
 * was most recently opened or resumed and supplies a NeedDiamondParam. Open and resume events add
 * forms to m_openUguiFormList, and close and cover events remove them. RefreshOpenForm then reads
 * the last entry to decide whether group1 is shown and which counters it holds. OnOpenRefresh lays
 * the counters out and RefreshData writes their text from game data. Item-change events refresh
 * gold and diamond, and a scheduler callback refreshes the two vit counters. Clicking a counter
 * reaches OnClickItem through ExpendValueItem and its background child.
 */
using System;
using System.Collections.Generic;
using Config;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Schedule;

namespace DalveTec.UI
{
	public class UIDiamond : UGuiForm { 
		[UIChild("group1")]
		public RectTransform m_tr;
	    [UIChild("resource")]
	    public GridLayoutGroup m_ViewGrid;
        [UIChild("hp",typeof(ExpendValueItem))]
        public ExpendValueItem m_hpValueItem;
        [UIChild("diamond", typeof(ExpendValueItem))]
	    public ExpendValueItem m_diamondValueItem;
        [UIChild("money", typeof(ExpendValueItem))]
	    public ExpendValueItem m_goldValueItem;
        [UIChild("bread", typeof(ExpendValueItem))]
	    public ExpendValueItem m_dungeonVitValueItem;

        /// <summary>
        /// Parameter of the last form that supplied one. It is not cleared when the bar hides, so
        /// the timer and item events keep updating the hidden counters from it.
        /// </summary>
        private UIDiamondParam m_param;
        private Scheduler m_timer;
        /// <summary>
        /// Forms in the order their open or resume events arrived, with the last entry treated as
        /// the topmost. Add does not check for duplicates, and List.Remove takes out only the first
        /// match.
        /// </summary>
        private List<UGuiForm> m_openUguiFormList;
	   
		protected internal override void OnInit(object userData)
		{
			base.OnInit(userData);
		    // Every counter forwards its click to OnClickItem with the type it was last given by
		    // SetData.
		    m_hpValueItem.m_actionClick = OnClickItem;
		    m_diamondValueItem.m_actionClick = OnClickItem;
		    m_goldValueItem.m_actionClick = OnClickItem;
		    m_dungeonVitValueItem.m_actionClick = OnClickItem;
		    m_openUguiFormList = new List<UGuiForm>();
            // All counters start hidden and stay hidden until OnOpenRefresh receives a param that
            // lists them.
            m_hpValueItem.SetActive(false);
		    m_goldValueItem.SetActive(false);
		    m_dungeonVitValueItem.SetActive(false);
		    m_diamondValueItem.SetActive(false);
		}

		protected internal override void OnOpen(object userData)
		{
			base.OnOpen(userData);
		    GameEntry.Event.Subscribe(ItemChangedEventArgs.EventID, ItemChangeEvent);
		    GameEntry.Event.Subscribe(OpenUIFormEventArgs.EventId, OpenUIEvent);
		    GameEntry.Event.Subscribe(CloseUIFormEventArgs.EventId, CloseUIEvent);
		    // Resume and cover reuse the open and close handlers. Each handler acts only when the
		    // event casts to the args type it expects; otherwise it returns.
		    GameEntry.Event.Subscribe(ResumeUIFormEventArgs.EventId, OpenUIEvent);
		    GameEntry.Event.Subscribe(CoverUIFormEventArgs.EventId, CloseUIEvent);
		    GameEntry.Event.Subscribe(UIDiamondnTempViewEventArgs.EventId, ShowCostUIEvent);
            // The scheduler is created only when none exists. OnClose stops it and sets the field
            // to null, so a reopen starts a new one.
            if (m_timer == null)
		        m_timer = GameEntry.Schedule.StartNew(1,OnTimer);
        }

	    private void RefreshOpenForm()
	    {
	        // An empty list, or a last form without a param, hides the bar.
	        if (m_openUguiFormList.Count > 0)
	        {
	            UIDiamondParam param = m_openUguiFormList[m_openUguiFormList.Count-1].NeedDiamondParam;
                if (param != null)
                {
                    m_tr.SetActive(true);
                    m_param = param;
                    OnOpenRefresh();
                    // Refocuses this form's own UIForm through the UI manager after the counters
                    // are rebuilt for the new param.
                    GameEntry.UI.RefocusUIForm(UIForm);
                }
                else
                {
                    m_tr.SetActive(false);
                }
	        }else
	        {
	            m_tr.SetActive(false);
	        }
        }
        
        protected internal override void OnResume()
		{
			base.OnResume();
		   
		}

		protected internal override void OnCover()
		{
			base.OnCover();
		}
        
        /// <summary>
        /// Scheduler callback. Gold and diamond are left out because ItemChangeEvent refreshes them
        /// when their counts change. It does nothing until some param has been received.
        /// </summary>
        void OnTimer(bool _isFist)
	    {
	        if (m_param == null)
	        {
	            return;
	        }
	        RefreshData(UIDiamondItem.Vit);
	        RefreshData(UIDiamondItem.DungeonVit);
        }
	    
	    void ItemChangeEvent(object sender, GameEventArgs e)
	    {
	        ItemChangedEventArgs args = e as ItemChangedEventArgs;
	        if (args != null)
	        {
	            // Item ID 10001 feeds the gold counter and 10002 the diamond counter, the same IDs
	            // RefreshData reads.
	            if (args.ID == 10001)
	            {
	                RefreshData(UIDiamondItem.Gold);
	            }
	            if (args.ID == 10002)
	            {
	                RefreshData(UIDiamondItem.Diamond);
	            }
            }
	    }
	    
		void CloseUIEvent(object sender, GameEventArgs e)
		{
		    CloseUIFormEventArgs args = e as CloseUIFormEventArgs;
            if(args == null)
				return;
		    // The bar itself and the confirm dialog never enter the list, so opening or closing
		    // them leaves the bar as it was.
		    if (args.UIForm is UIDiamond)
		        return;
		    if (args.UIForm is UIDialogOkCancle)
		        return;
            if(m_openUguiFormList.Contains(args.UIForm))
                m_openUguiFormList.Remove(args.UIForm);
		    // The bar is hidden first, then RefreshOpenForm shows it again if the new last form
		    // still carries a param. A form that was never recorded still causes this
		    // re-evaluation.
		    m_tr.SetActive(false);
		    RefreshOpenForm();
		}

        void OpenUIEvent(object sender, GameEventArgs e)
		{
		    OpenUIFormEventArgs args = e as OpenUIFormEventArgs;
		    if (args == null)
		        return;
            if (args.UIForm is UIDiamond)
		        return;
		    if (args.UIForm is UIDialogOkCancle)
		        return;
            // Forms without a param are still recorded, so a later refresh sees them as the last
            // entry and hides the bar. Only forms with a param trigger a refresh here.
            m_openUguiFormList.Add(args.UIForm);
            if (args.UIForm.NeedDiamondParam != null)
		    {
		        RefreshOpenForm();
		    }
        }
        void ShowCostUIEvent(object sender, GameEventArgs e)
        {
            UIDiamondnTempViewEventArgs args = e as UIDiamondnTempViewEventArgs;
            if (args == null)
                return;
            // Sets group1 directly without touching the list or m_param, so the next
            // RefreshOpenForm call overrides this choice.
            m_tr.SetActive(args.m_isShow);
        }
       

        void OnOpenRefresh()
	    {
	        if (m_param != null)
	        {
	            // Resets all four counters so that only those in the new param's list end up
	            // active.
	            m_hpValueItem.SetActive(false);
	            m_goldValueItem.SetActive(false);
	            m_dungeonVitValueItem.SetActive(false);
	            m_diamondValueItem.SetActive(false);
                // m_ViewItemList must be non-null here. If a type appears twice, its counter keeps
                // the data and index of its later position.
                for(int i =0;i<m_param.m_ViewItemList.Count;i++)
	            {
	                ExpendValueItem item = null;
	                switch (m_param.m_ViewItemList[i])
	                {
	                    case UIDiamondItem.Diamond:
                            m_diamondValueItem.SetActive(true);
	                        m_diamondValueItem.SetData(m_param.m_ViewItemList[i], m_param.m_ViewDirection,i);
	                        item = m_diamondValueItem;
	                        break;
	                    case UIDiamondItem.Vit:
	                        m_hpValueItem.SetActive(true);
	                        m_hpValueItem.SetData(m_param.m_ViewItemList[i], m_param.m_ViewDirection,i);
	                        item = m_hpValueItem;
	                        break;
	                    case UIDiamondItem.DungeonVit:
	                        m_dungeonVitValueItem.SetActive(true);
	                        m_dungeonVitValueItem.SetData(m_param.m_ViewItemList[i], m_param.m_ViewDirection,i);
	                        item = m_dungeonVitValueItem;
	                        break;
	                    case UIDiamondItem.Gold:
	                        m_goldValueItem.SetActive(true);
	                        m_goldValueItem.SetData(m_param.m_ViewItemList[i], m_param.m_ViewDirection,i);
	                        item = m_goldValueItem;
	                        break;
	                }
	                RefreshData(m_param.m_ViewItemList[i]);
	                // Siblings are set in reverse of list order. With two entries [Gold, Diamond],
	                // Gold gets index 1 and Diamond gets index 0.
	                item.transform.SetSiblingIndex(m_param.m_ViewItemList.Count- 1 - i);
	            }

	            // TopRight uses a fixed row count starting from the lower-right corner; every
	            // other direction uses a fixed column count starting from the upper-left. Together
	            // with SetViewBg, this decides how the counters line up and which background each
	            // one shows.
	            m_ViewGrid.constraint = m_param.m_ViewDirection == UIDiamondDirection.TopRight
	                ? GridLayoutGroup.Constraint.FixedRowCount
	                : GridLayoutGroup.Constraint.FixedColumnCount;
	            m_ViewGrid.startCorner = m_param.m_ViewDirection == UIDiamondDirection.TopRight
	                ? GridLayoutGroup.Corner.LowerRight
	                : GridLayoutGroup.Corner.UpperLeft;
	        }	       
	    }

	    void RefreshData(UIDiamondItem _type)
	    {
	        if (m_param == null)
	            return;
	        // Types absent from the current param's list are skipped, so events for counters that
	        // are not shown cost only this check.
	        bool needViewWall = m_param.m_ViewItemList.Contains(_type);
	        if (needViewWall)
	        {
	            switch(_type)
	            {
	                case UIDiamondItem.Diamond:
	                    ItemData itemData = GameEntry.Data.GetData<ItemData>();
	                    m_diamondValueItem.SetValue($"{itemData.GetItemCount(10002)}");
	                    break;
	                case UIDiamondItem.Vit:
	                    // Shows current vit over the vit value of the AttributeConfig record for
	                    // the player's level. For example, 30 current with a level record of 60
	                    // gives "30/60".
	                    var vit = GameEntry.Data.GetData<UserData>().CurrentVit;
	                    int level = GameEntry.Data.GetData<UserData>().level;
	                    AttributeConfig.Record attrConfig = AttributeConfig.FindConfigByid(level);
	                    int allvit =  attrConfig.vit;
                        m_hpValueItem.SetValue($"{vit}/{allvit}");
                        break;
	                case UIDiamondItem.DungeonVit:
	                    // The dungeon counter's limit comes from CommonConfig record 1 and is
	                    // shown as CurrentDungeonNeedNum over init_dungeon.limit_num.
	                    CommonConfig.Record record = CommonConfig.FindConfigByid(1);
                        m_dungeonVitValueItem.SetValue($"{GameEntry.Data.GetData<UserData>().CurrentDungeonNeedNum}/{ record.init_dungeon.limit_num}");
                        break;
	                case UIDiamondItem.Gold:
	                    ItemData itemData2 = GameEntry.Data.GetData<ItemData>();
	                    m_goldValueItem.SetValue($"{itemData2.GetItemCount(10001)}");
	                    break;
	            }
            }
	    }
	    void OnClickItem(UIDiamondItem _type)
	    {
	        // Diamond has no purchase path here; the other three pass 2, 3 and 1 as the first
	        // InquireBuy argument. The log line runs for every type.
	        switch (_type)
	        {
	            case UIDiamondItem.Diamond:
	                break;
	            case UIDiamondItem.Vit:
	                GameEntry.Buy.InquireBuy(2, 0);
                    break;
	            case UIDiamondItem.DungeonVit:
	                GameEntry.Buy.InquireBuy(3, 0);
                    break;
	            case UIDiamondItem.Gold:
	                GameEntry.Buy.InquireBuy(1, 0);
                    break;
	        }
	        Debug.Log("BUY UIdiamond");
	    }

	
        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
		{
			base.OnUpdate(elapseSeconds, realElapseSeconds);
		    
		}

		protected internal override void OnClose(object userData)
		{
			base.OnClose(userData);
		    // Undoes OnOpen: it stops the scheduler, forgets recorded forms, and removes all six
		    // subscriptions, each with the handler it was registered with.
		    if (m_timer != null)
                GameEntry.Schedule.Stop(m_timer);
		    m_timer = null;
		    if (m_openUguiFormList != null)
		        m_openUguiFormList.Clear();
		    GameEntry.Event.Unsubscribe(ItemChangedEventArgs.EventID, ItemChangeEvent);
		    GameEntry.Event.Unsubscribe(OpenUIFormEventArgs.EventId, OpenUIEvent);
		    GameEntry.Event.Unsubscribe(CloseUIFormEventArgs.EventId, CloseUIEvent);
		    GameEntry.Event.Unsubscribe(ResumeUIFormEventArgs.EventId, OpenUIEvent);
		    GameEntry.Event.Unsubscribe(CoverUIFormEventArgs.EventId, CloseUIEvent);
		    GameEntry.Event.Unsubscribe(UIDiamondnTempViewEventArgs.EventId, ShowCostUIEvent);
        }

	    protected internal override void OnDestroy()
	    {
	        base.OnDestroy();
	        if (m_openUguiFormList != null)
	            m_openUguiFormList.Clear();
	    }

	    /// <summary>
	    /// One counter widget, made of a background child that takes clicks and a value child that
	    /// shows the text. SetData records the type reported on click and picks the background.
	    /// </summary>
	    public class ExpendValueItem : MonoBehaviour
	    {
            [UIChild("add",typeof(ExpendValueBgItem))]
	        public ExpendValueBgItem m_bgTr;
	        [UIChild("complex", typeof(ExpendValueValueItem))]
	        public ExpendValueValueItem m_ValueTr;
	        void Awake()
	        {
	            this.BindUIChildren();
	            // The lambda reads m_actionClick at click time, so OnInit can assign it after
	            // Awake has run.
	            m_bgTr.m_actionOnClickBg = () =>
	            {
	                if (m_actionClick == null)
	                    return;
	                m_actionClick.Invoke(m_type);
	            };
	        }
	        public Action<UIDiamondItem> m_actionClick;
	        /// <summary>
	        /// Until SetData runs, a click reports Vit.
	        /// </summary>
	        UIDiamondItem m_type = UIDiamondItem.Vit;
	        UIDiamondDirection m_direction = UIDiamondDirection.Down;
	        
	        public void SetData(UIDiamondItem _type, UIDiamondDirection _direction,int _index)
	        {
	            m_direction = _direction;
	            m_type = _type;
	            m_bgTr.SetViewBg(m_direction, _index);
            }
	        
	        public void SetValue(string _hp)
	        {
	            m_ValueTr.SetValue(_hp);
	        }

	        public class ExpendValueBgItem : MonoBehaviour
	        {
	     
	            /// <summary>
	            /// Three images bound by UIChild index 0, 1 and 2. All three forward clicks to the
	            /// same callback, and SetViewBg keeps at most one of them active.
	            /// </summary>
	            [UIChild("*",0)]
	            public Image m_imgLeftBg;
	            [UIChild("*", 1)]
	            public Image m_imgDownBg;
	            [UIChild("*", 2)]
	            public Image m_imgNormalBg;
	            public Action m_actionOnClickBg;
	            void Awake()
	            {
	                this.BindUIChildren();
	                m_imgLeftBg.AddClickListener(()=>
	                {
	                    if (m_actionOnClickBg == null)
	                        return;
	                    m_actionOnClickBg.Invoke();
	                });
	                m_imgDownBg.AddClickListener(() =>
	                {
	                    if (m_actionOnClickBg == null)
	                        return;
	                    m_actionOnClickBg.Invoke();
	                });
	                m_imgNormalBg.AddClickListener(() =>
	                {
	                    if (m_actionOnClickBg == null)
	                        return;
	                    m_actionOnClickBg.Invoke();
	                });
	            }

                /// <summary>
                /// The counter at index 0 always uses the normal background. Later counters use the
                /// left background under TopRight or the down background under Down; with any other
                /// direction none of the three is active, leaving nothing to click.
                /// </summary>
                public void SetViewBg(UIDiamondDirection _drection,int _index)
	            {
	                m_imgLeftBg.SetActive(_drection == UIDiamondDirection.TopRight && _index > 0);
	                m_imgDownBg.SetActive(_drection == UIDiamondDirection.Down && _index > 0);
	                m_imgNormalBg.SetActive(_index == 0);
                }
	        }

	        public class ExpendValueValueItem : MonoBehaviour
	        {
                [UIChild("*",0)]
                public Image m_iconImage;
                [UIChild("*", 1)]
                public Image m_addImage;
                [UIChild("*")]
                public Text m_textHp;

                void Awake()
	            {
                    this.BindUIChildren();
                }
	            public void SetValue(string _value)
	            {
	                // Only the text changes; the icon and add images keep whatever the prefab
	                // shows.
	                m_textHp.text = _value;
                }
	        }
        }
    }

    public class UIDiamondnTempViewEventArgs : GameEventArgs
    {
        public bool m_isShow = false;
        /// <summary>
        /// The event ID is the hash of the type object, so every subscriber and sender sees the
        /// same value within one run of the program.
        /// </summary>
        public static int EventId => typeof(UIDiamondnTempViewEventArgs).GetHashCode();

        public override int Id => EventId;

        /// <summary>
        /// Clear resets nothing, so m_isShow keeps the value the sender set.
        /// </summary>
        public override void Clear()
        {
        }
    }

/// <summary>
/// Supplied by a form through NeedDiamondParam: the counters to show, in order, and the layout
/// direction, which defaults to Down. m_ViewItemList has no default and must be set before the
/// param reaches the bar.
/// </summary>
public class UIDiamondParam
{
    public List<UIDiamondItem> m_ViewItemList;
    public UIDiamondDirection m_ViewDirection = UIDiamondDirection.Down;
    public Vector2 m_borderRightUpDis = new Vector2(10,50);
    }
}
