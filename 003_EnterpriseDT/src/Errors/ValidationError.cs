namespace Errors
{
	/// <summary>
	/// The verdict on a peer's certificate that a verification callback gives. It starts as the
	/// automatic check's verdict.
	/// </summary>
	public class ValidationError
	{
		private bool approved;

		public ValidationError(bool approved)
		{
			this.approved = approved;
		}

		public void Approve(bool valid)
		{
			approved = valid;
		}

		public bool IsApproved
		{
			get { return approved; }
		}
	}
}
