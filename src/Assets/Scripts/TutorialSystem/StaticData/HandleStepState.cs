namespace Assets.Scripts.TutorialSystem.StaticData
{
    /// <summary>
    /// Phases of one tutorial step, in the order they run.
    /// </summary>
    public enum HandleStepState
    {
        //ждем условия запуска текущего шага
        WaitForCondition,
        // постановка приветсвия, задание параметров квеста и тд
        OnStepEnter,
        // выполнение действий, связанных с квестом
        OnStepRun,
        // Ожидание действий игрока, которые подтверждают, что он прочитал или иным способом получил награду
        OnStepEndListeners,
        // Что-то выполняют на случай закрытия шага, чтоы от него отчистится
        OnStepExit
    }
}
