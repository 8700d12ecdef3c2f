namespace UserEnquete
{
	/// <summary>
	/// Kind of answer a question asks for: the question's "type" number, cast as it comes.
	/// </summary>
	internal enum EnqueteType
	{
	}
}
