/*
 * Wraps one init item as a node in a dependency graph, and starts that item only once every
 * prerequisite step reports complete. AddPrevStep wires both directions: it registers this step to
 * retry Initialize when the prerequisite finishes, and records this step as one of the
 * prerequisite's followers. Completion listeners fire once and are then cleared. Destroy walks the
 * follower steps before destroying the wrapped item.
 */
using System;
using System.Collections.Generic;

namespace BubbleBirds5.Initializer
{
	public class InitializeStep
	{
		public bool IsInitializeComplete
		{
			get
			{
				return this._isInit;
			}
			private set
			{
				this._isInit = value;
			}
		}

		public IInitializeItem TargetInit { get; private set; }

		public InitializeStep(IInitializeItem initItem)
		{
			this.TargetInit = initItem;
		}

		/// <summary>
		/// Searches prerequisites recursively, so it finds the item at any depth. The initializer
		/// uses it to detect a circular dependency before adding a link.
		/// </summary>
		public bool IsContainDependencItem(IInitializeItem dependecItem)
		{
			if (this._dependenciesInitItem.Count > 0)
			{
				foreach (InitializeStep step in this._dependenciesInitItem)
				{
					if (step.TargetInit.Equals(dependecItem) || step.IsContainDependencItem(dependecItem))
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool CanInit()
		{
			if (this._dependenciesInitItem.Count > 0)
			{
				using (List<InitializeStep>.Enumerator enumerator = this._dependenciesInitItem.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						if (!enumerator.Current.IsInitializeComplete)
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		public void Initialize()
		{
			// A step that is already running or already done ignores further calls, which arrive
			// as each of its prerequisites completes.
			if (!this.CanInit() || this._isStartInit || this.IsInitializeComplete)
			{
				return;
			}
			this.OnStartInit();
		}

		public void AddPrevStep(InitializeStep prevItem)
		{
			this._dependenciesInitItem.Add(prevItem);
			prevItem.AddCompleteListener(new Action<InitializeStep>(this.OnCompleteInit));
			prevItem.AddNextStep(this);
		}

		public void Destroy()
		{
			if (!this._isDestroyed)
			{
				// The flag is set before recursing, so a step reached twice through the follower
				// graph is destroyed only once.
				this._isDestroyed = true;
				foreach (InitializeStep step in this._nextStepInitItem)
				{
					step.Destroy();
				}
				this._nextStepInitItem.Clear();
				this.TargetInit.Destroy();
			}
		}

		public void AddCompleteListener(Action<InitializeStep> listener)
		{
			this._completeListeneres.Add(listener);
		}

		private void AddNextStep(InitializeStep prevItem)
		{
			this._nextStepInitItem.Add(prevItem);
		}

		private void OnCompleteInit(InitializeStep item)
		{
			this.Initialize();
		}

		private void OnStartInit()
		{
			this._isStartInit = true;
			this.TargetInit.Initialize(new Action(this.OnCompleteInit));
		}

		private void OnCompleteInit()
		{
			this.IsInitializeComplete = true;
			this._isStartInit = false;
			this.SendCompleteEvent();
		}

		private void SendCompleteEvent()
		{
			if (this._completeListeneres.Count > 0)
			{
				foreach (Action<InitializeStep> listener in this._completeListeneres)
				{
					if (listener != null)
					{
						listener(this);
					}
				}
				// Listeners are dropped after a single call.
				this._completeListeneres.Clear();
			}
		}

		private bool _isInit;

		private bool _isStartInit;

		private bool _isDestroyed;

		private List<Action<InitializeStep>> _completeListeneres = new List<Action<InitializeStep>>();

		private List<InitializeStep> _dependenciesInitItem = new List<InitializeStep>();

		private List<InitializeStep> _nextStepInitItem = new List<InitializeStep>();
	}
}
