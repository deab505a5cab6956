/*
 * Lists the backup modes as integers: none is 0, single user is 1 and multi user is 2.
 */
namespace GMailBackup.Common
{
  public enum BACKUP_TYPE
  {
    NONE = 0,
    SINGLE_USER = 1,
    MULTI_USER = 2,
  }
}
