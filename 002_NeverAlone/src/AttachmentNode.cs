/// <summary>
/// Attachment points of a character. The value indexes AttachmentNodes.m_nodes, so the order of
/// that list must match.
/// </summary>
public enum AttachmentNode
{
	Interaction,
}
