namespace De.Lantavo.GraphicsEngine.Fca
{
    using De.Lantavo.Common.Model;
    using System;
    public interface ILantavoFilterChainManager
    {
        /// <summary>
        /// Queues the histogram of the area's page; the callback gets it with the area.
        /// </summary>
        void EnqueueAdaptiveBlackWhitePointCalculation(LantavoJobArea jobArea, Action<long[], LantavoJobArea> callback);
    }
}
