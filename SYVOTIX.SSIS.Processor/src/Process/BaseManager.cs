/*
 * Holds a log4net logger named for BaseManager, even in derived classes.
 */
using System;

using log4net;

namespace SYVOTIX.SSIS.Processor.Process
{
	[Serializable]
	public class BaseManager
	{
		public ILog log = LogManager.GetLogger(typeof(BaseManager));

		public BaseManager()
		{
		}
	}
}
