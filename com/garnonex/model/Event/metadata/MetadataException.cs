/*
 * An exception that can carry a job id, a job name and a producer id along with the message and an
 * optional cause. The two constructors without these values leave all three null, so callers must
 * allow for null from every getter.
 */
using System;

namespace com.garnonex.model.Event.metadata
{

    public class MetadataException : Exception
	{
        private string m_jobId;
        private string m_jobName;
        private string m_producerId;


        public string getJobId()
        {
            return m_jobId;
        }

        public string getJobName()
        {
            return m_jobName;
        }

        public string getProducerId()
        {
            return m_producerId;
        }

        public MetadataException(string message, Exception cause) : base(message, cause)
		{
            m_jobId = null;
            m_jobName = null;
            m_producerId = null;
		}

		public MetadataException(string message) : base(message)
		{
            m_jobId = null;
            m_jobName = null;
            m_producerId = null;
		}


        /// <summary>
        /// Carries job context without a cause; the next overload adds the cause, and the values
        /// are stored exactly as given, including null.
        /// </summary>
        public MetadataException(string message, string jobId, string jobName, string producerId) : base(message)
		{
            m_jobId = jobId;
            m_jobName = jobName;
            m_producerId = producerId;
		}

		public MetadataException(string message, string jobId, string jobName, string producerId, Exception cause) : 
            base(message,cause)
		{
            m_jobId = jobId;
            m_jobName = jobName;
            m_producerId = producerId;
		}

	}


}
