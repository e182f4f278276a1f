/*
 * Runs first at startup. A coroutine on the base component loads every config table from the
 * configs folder and builds the level lookup. It then hands the current EventSystem to the UI
 * component and starts the debug panel only in debug builds. Finally it switches to the start
 * procedure.
 */
using System.Collections;
using System.Collections.Generic;
using GarviRio;
using UnityEngine;
using UnityEngine.EventSystems;
using Config;
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;

namespace DalveTec.Procedures
{
    // 启动时加载配置表
    public class ProcedureLaunch : GameFramework.Procedure.ProcedureBase
    {
        private ProcedureOwner m_owner;

        protected override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);
            m_owner = procedureOwner;
            GameEntry.Base.StartCoroutine(InitCo());

        }

        private IEnumerator InitCo()
        {
            Debug.Log(StringExt.RichColor($"AF___Device_id:{AppsFlyerInit.Get_Device_ID()}\nUnity_Device_id:{SystemInfo.deviceUniqueIdentifier}","yellow"));
            // Waits for the configs to finish loading, since LevelConfig.Init on the next line
            // depends on them.
            yield return ConfigManager.LoadAllConfigs("Assets/Data/Configs");
            LevelConfig.Init();

            GameEntry.UI.EventSystem =EventSystem.current;
            if (Debug.isDebugBuild)
            {
                SRDebug.Init();
            }
            ChangeState<ProcedureStart>(m_owner);
        }

    }
}
