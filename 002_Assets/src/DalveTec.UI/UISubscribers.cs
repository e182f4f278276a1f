/*
 * Collects experience gains from PlayerExpChangedEventArgs into a queue and shows them as one "+N"
 * popup. When gains can be shown, SetData drains the queue, sums it and posts a PlayerAddExp
 * notice through GameNotice. OnShowAddExp receives that notice, activates the grade item and
 * passes it the total. After one second the item fires PlayerAddExpAnimationEvents and hides
 * itself, so the next batch can be flushed.
 */
using GameFramework.Event;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GarviRio;
using DalveTec;
using DalveTec.UI.Common.Public;
using DalveTec.Events;

namespace DalveTec.UI
{
    public class UISubscribers : UGuiForm
    {
        /// <summary>
        /// Bound from the child "group1"; while it is active, new gains stay queued instead of
        /// being posted.
        /// </summary>
        [UIChild("group1", typeof(GradeItem))]
        public GradeItem  m_gradeItem;

        /// <summary>
        /// Pending gains in arrival order, waiting to be summed into one notice.
        /// </summary>
        private Queue<int> m_grades=new Queue<int>();

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            GameEntry.Event.Subscribe(PlayerExpChangedEventArgs.EventID, OnAddGrade);

            GameEntry.Event.Subscribe(CloseUIFormEventArgs.EventId, CloseUIForm);

            GameEntry.Event.Subscribe(NoticeAddArg.EventId, OnShowAddExp);
            
            // Starting hidden lets SetData's active check allow the first flush.
            m_gradeItem.SetActive( false );

        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);

            GameEntry.Event.Unsubscribe(UGuiForm.CloseUIFormEventArgs.EventId, CloseUIForm);

            GameEntry.Event.Unsubscribe(PlayerExpChangedEventArgs.EventID, OnAddGrade);
            
            GameEntry.Event.Unsubscribe(NoticeAddArg.EventId, OnShowAddExp);
            
            // Gains that were never flushed are discarded when the form closes.
            m_grades.Clear();
        }

        /// <summary>
        /// Example: queued gains 5, 3 and 2 become one PlayerAddExp notice carrying 10, and the
        /// queue is left empty.
        /// </summary>
        void SetData(  )
        {
            if( m_gradeItem.isActiveAndEnabled || m_grades.Count==0)
            {
                return;
            }
            int grade = AllGrade();
            GameNotice.Instance.AddNotice(GameNotice.NoticeType.PlayerAddExp,(object)grade);

        }

         internal void OnAddGrade(object sender, GameEventArgs e)
         {
             PlayerExpChangedEventArgs ee = e as PlayerExpChangedEventArgs;
             if( ee==null )
             {
                 return;
             }
             // While UIMain1 is not open, gains are only queued; CloseUIForm flushes them later.
             if(GameEntry.UI.IsUIOpened<UIMain1>( ))
             {
                 m_grades.Enqueue(ee.AddGride);
                 SetData();
             }
             else
             {
                 m_grades.Enqueue(ee.AddGride);
             }

         }

         /// <summary>
         /// Empties the queue while summing it; an empty queue yields 0.
         /// </summary>
         private int AllGrade(   )
         {

             int allGrades = 0;

             while (m_grades.Count>0)
             {
                 allGrades += m_grades.Dequeue( );
             }
             return allGrades;
         }
         /// <summary>
         /// Reacts only to PlayerAddExp notices, casting the boxed total back to int.
         /// </summary>
         void OnShowAddExp( object sender, GameEventArgs e )
         {
             NoticeAddArg arg= e as NoticeAddArg;
             if(  arg.noticeContent.m_NnoticeType == GameNotice.NoticeType.PlayerAddExp)
             {
                 m_gradeItem.SetActive( true );
                 m_gradeItem.SetData((int)arg.noticeContent.m_param);
             }
         }

         void CloseUIForm( object sender, GameEventArgs e )
         {
             CloseUIFormEventArgs ee = e as CloseUIFormEventArgs;

             // If both checks pass, the second SetData returns at once, because the first emptied
             // the queue.
             if( GameEntry.UI.IsUIOpened<UILevel1>( ))
             {
                 SetData();
             }

             if( ee.UIForm is UIChapter1)
             {
                 SetData();
             }

         }


         public class GradeItem : MonoBehaviour
         {
             [UIChild("txt_number")]
             public Text m_txtNum;

             [UIChild("this")]
             public Animation m_animation;

             string m_animationClipName ="UISubscribers_Show";

             private void Awake()
             {
                 this.BindUIChildren();
             }

             internal void SetData(   int drade)
             {
                 m_txtNum.text ="+"+ drade;
                 m_animation.Play( m_animationClipName );

                 StartCoroutine( WaitTimeAddGrade( drade ));
             }


             /// <summary>
             /// Hiding the object at the end clears the active check in SetData, which lets the
             /// next batch of gains through.
             /// </summary>
             IEnumerator WaitTimeAddGrade( int grades )
             {
                 yield return new WaitForSeconds(1);

                 Debug.Log("发送加分事件"+grades);
                 GameEntry.Event.Fire(PlayerAddExpAnimationEvents.EventID, new PlayerAddExpAnimationEvents(grades ));
                 m_txtNum.text = string.Empty;
                 gameObject.SetActive(false);
             }
         }


     }
}
