using System.Threading;

namespace LanbeRel
{
    /// <summary>
    /// What the screens share: the chosen customer and car, and the running print job.
    /// </summary>
    public static class staticData
    {
        public static int customerId;

        /// <summary>
        /// 0 means no car is chosen.
        /// </summary>
        public static int carId;

        /// <summary>
        /// The thread that prints invoices, or null when none runs.
        /// </summary>
        public static Thread PrintThread;
    }
}
