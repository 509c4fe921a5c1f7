using System.Collections.Generic;
using UnityEngine;

namespace MTUnity
{
    /// <summary>
    /// Runs the registered actions on the map, from the map entry (HopEnvController.
    /// AfterEnterMapAnimEvent) until the map is left. Each frame it asks the actions' Execute in
    /// registration order; false moves on to the next. An action that returns true showed
    /// something: the queue waits until no popup panel is open and no blocking cutscene plays,
    /// then asks again from the first action. An action stays registered, and so is asked again,
    /// until it unregisters itself.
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
            private bool _running = false;
            // Index of the action being asked; an action that unregisters leaves the next one in turn.
            private int _next = 0;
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
                if (index <= _next)
                {
                    _next--;
                }
            }

            private void StartPass()
            {
                // Runs from the next Update, once the map has registered its actions.
                _running = true;
            }

            private void Update()
            {
                if (!_running)
                {
                    return;
                }
                if (!IsOnMap())
                {
                    _running = false;
                    _waiting = false;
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
                for (_next = 0; _next < _actions.Count; _next++)
                {
                    if (_actions[_next].Execute())
                    {
                        _waiting = true;
                        return;
                    }
                }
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
