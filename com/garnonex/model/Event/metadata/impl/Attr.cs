/*
 * A mutable name/value pair behind IAttribute; the constructor and setters store values as given,
 * null included.
 */
namespace com.garnonex.model.Event.metadata.impl
{
	public class Attr : IAttribute
	{
		private string m_name;
		private string m_value;

		public Attr(string name, string value)
		{
			m_name = name;
			m_value = value;
		}

		public virtual string getName()
		{
			return m_name;
		}

		public virtual void setName(string name)
		{
			m_name = name;
		}

		public virtual string getValue()
		{
			return m_value;
		}

		public virtual void setValue(string value)
		{
			m_value = value;
		}

	}

}
