/*
 * Collects init items into InitializeSteps, with one step per distinct item by Equals, links the
 * steps by dependency and runs them. StartInit records a completion callback and asks every step
 * to initialize; steps whose prerequisites are not done stay idle until those finish. Each
 * completed step calls OnCompleteStep, which ends the run only when all steps are complete, then
 * invokes the callback and drops it.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Logger;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;


namespace BubbleBirds5.Initializer
{
	
	public class Initializer : IInitializeManager
	{
		
		public Initializer(string name)
		{
			this._logger = PermanentSingleton<LoggerController>.Instance.Logger;

			this._name = name;
		}

		private List<InitializeStep> _initializeSteps = new List<InitializeStep>();
		
		private bool _isStartInit;
		
		private string _name = string.Empty;
		
		private System.Action _onComplete;

		private CustomLogProvider _logger;

		public void AddInitItem(IInitializeItem item)
		{
			this.CreateStep(item);
		}

		/// <summary>
		/// A null dependency array just registers the item. Any dependency that is not yet
		/// registered gets a step of its own.
		/// </summary>
		public void AddDependentInitItem(IInitializeItem currentItem, params IInitializeItem[] dependencies)
		{
			if (dependencies != null)
			{
				InitializeStep step = this.CreateStep(currentItem);
				if (step != null)
				{
					foreach (IInitializeItem dependency in dependencies)
					{
						this.AddDependence(step, dependency);
					}
				}
			}
			else
			{
				this.CreateStep(currentItem);
			}
		}

		private void AddDependence(InitializeStep currentItem, IInitializeItem prevItem)
		{
			InitializeStep prevStep = null;
			if (prevItem != null)
			{
				prevStep = this._initializeSteps.Find((InitializeStep x) => x.TargetInit.Equals(prevItem));
			}
			
			if (prevStep == null)
			{
				prevStep = this.CreateStep(prevItem);
			}
			
			// Checks whether the prerequisite already depends, directly or further back, on the
			// current item. If so, the cycle is logged as an exception, and the link below is
			// added either way.
			if (prevStep.IsContainDependencItem(currentItem.TargetInit))
			{
				this._logger.LogExceptionFormat(this, "Initializer {0} contain circular dependency for {1}", this._name, currentItem.TargetInit);
			}
			
			currentItem.AddPrevStep(prevStep);
		}

		private InitializeStep CreateStep(IInitializeItem currentItem)
		{
			// An equal item reuses its existing step, so adding the same item twice yields one
			// step whose dependencies are merged.
			InitializeStep step = this._initializeSteps.Find((InitializeStep x) => x.TargetInit.Equals(currentItem));
			if (step != null)
			{
				return step;
			}
			InitializeStep initializeStep = new InitializeStep(currentItem);
			initializeStep.AddCompleteListener(new Action<InitializeStep>(this.OnCompleteStep));
			this._initializeSteps.Add(initializeStep);
			return initializeStep;
		}

		public void Destroy()
		{
			foreach (InitializeStep step in this._initializeSteps)
			{
				step.Destroy();
			}
			this._initializeSteps.Clear();
		}

		public void StartInit(System.Action onComplete)
		{
			if (this._isStartInit)
			{
				return;
			}
			
			// onComplete.Target is read for the log, so the callback must not be null here.
			this._logger.LogFormat(this, "StartInit: {0} callback: {1}", this._name, onComplete.Target);
			
			this._onComplete = onComplete;
			this._isStartInit = true;
			
			// When every step finished in an earlier run, no step fires completion again, so the
			// callback is invoked at once. With zero steps this test fails and the loop below does
			// nothing, so onComplete is not called.
			if (this._initializeSteps.Count > 0 && this._initializeSteps.TrueForAll((InitializeStep x) => x.IsInitializeComplete))
			{
				this.OnEndInit();
				return;
			}
			
			foreach (InitializeStep step in this._initializeSteps)
			{
				step.Initialize();
			}
		}

		private void OnCompleteStep(InitializeStep initializeStep)
		{
			this._logger.LogFormat(this, "OnCompleteInit: {0} Step: {1}", this._name, initializeStep.TargetInit);
			foreach (InitializeStep step in this._initializeSteps)
			{
				if (!step.IsInitializeComplete)
				{
					return;
				}
			}
			this.OnEndInit();
		}

		private void OnEndInit()
		{
			this._logger.LogFormat(this, "EndInit: {0}", this._name);
			
			this._isStartInit = false;
			if (this._onComplete != null)
			{
				this._onComplete();
				this._onComplete = null;
			}
		}
	}
}
