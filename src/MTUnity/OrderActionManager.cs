using System.Collections.Generic;
using UnityEngine;

namespace MTUnity
{
    /// <summary>
    /// Runs the registered actions one after another on the map. Each map entry
    /// (HopEnvController.AfterEnterMapAnimEvent) starts a pass that asks every action's Execute in
    /// registration order. An action that returns true showed something: the pass waits until no
    /// popup panel is open and no blocking cutscene plays, then goes on. An action stays
    /// registered until it unregisters itself.
    /// </summary>
    public static class OrderActionManager
    {
        private static Runner _runner;

        public static void RegisterAction(IOrderAction action)
        {
            if (action == null)
            {
                return;
            }
            GetRunner().Register(action);
        }

        public static void UnRegisterAction(IOrderAction action)
        {
            if (_runner != null)
            {
                _runner.Unregister(action);
            }
        }

        private static Runner GetRunner()
        {
            if (_runner == null)
            {
                GameObject go = new GameObject("OrderActionManager");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            return _runner;
        }

        private class Runner : MonoBehaviour
        {
            private readonly List<IOrderAction> _actions = new List<IOrderAction>();
            // Index of the next action to ask in the running pass; -1 when no pass runs.
            private int _next = -1;
            private bool _waiting = false;

            private void Awake()
            {
                EventManager.RegisterEvent(HopEnvController.AfterEnterMapAnimEvent, StartPass);
            }

            private void OnDestroy()
            {
                EventManager.UnregisterEvent(HopEnvController.AfterEnterMapAnimEvent, StartPass);
            }

            public void Register(IOrderAction action)
            {
                // One action per type: a new one takes the place of the old.
                IOrderActionType type = action.CurrOrderActionType();
                for (int i = 0; i < _actions.Count; i++)
                {
                    if (_actions[i].CurrOrderActionType() == type)
                    {
                        _actions[i] = action;
                        return;
                    }
                }
                _actions.Add(action);
            }

            public void Unregister(IOrderAction action)
            {
                int index = _actions.IndexOf(action);
                if (index < 0)
                {
                    return;
                }
                _actions.RemoveAt(index);
                if (index < _next)
                {
                    _next--;
                }
            }

            private void StartPass()
            {
                // Runs from the next Update, once the map has registered its actions.
                _next = 0;
            }

            private void Update()
            {
                if (_next < 0)
                {
                    return;
                }
                if (!IsOnMap())
                {
                    EndPass();
                    return;
                }
                if (_waiting)
                {
                    if (IsShowing())
                    {
                        return;
                    }
                    _waiting = false;
                }
                while (_next >= 0 && _next < _actions.Count)
                {
                    IOrderAction action = _actions[_next];
                    _next++;
                    if (action.Execute())
                    {
                        _waiting = true;
                        return;
                    }
                }
                EndPass();
            }

            private void EndPass()
            {
                _next = -1;
                _waiting = false;
            }

            private static bool IsOnMap()
            {
                GameManager gameManager = Object.FindObjectOfType<GameManager>();
                return gameManager != null && gameManager.IsActiveMapScene();
            }

            private static bool IsShowing()
            {
                return Object.FindObjectOfType<PopupPanel>() != null
                    || CutsceneManager.Current.Has(CutsceneStartType.Event)
                    || CutsceneManager.Current.Has(CutsceneStartType.Block);
            }
        }
    }
}
