/*
 * Mailbox kinds numbered 1 to 4, so no named member has the value 0.
 */
namespace AstroLords
{
    public enum MailBoxType
    {
        INBOX = 1,
        OUTBOX = 2,
        DELETED = 3,
        NEWS = 4
    }
}
