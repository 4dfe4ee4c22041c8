/*
 * Carries a set of jobs together with the intensity to process them at and a flag for default
 * children. Values are fixed at construction and exposed through getters only, and the job
 * collection is stored by reference.
 */
using System.Collections.Generic;
using TalbeVia.BusinessObjects.BackgroundTasks;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
	public class Batch
	{
		ICollection<Job> _jobs;
		Intensity _intensity;
		bool _processDefaultChildren;

		public Batch(ICollection<Job> jobs, Intensity intensity, bool processDefaultChildren)
		{
			_jobs = jobs;
			_intensity = intensity;
			_processDefaultChildren = processDefaultChildren;
		}

		public ICollection<Job> Jobs
		{
			get
			{
				return _jobs;
			}
		}

		public Intensity Intensity
		{
			get
			{
				return _intensity;
			}
		}

		public bool ProcessDefaultChildren
		{
			get
			{
				return _processDefaultChildren;
			}
		}
	}
}
