/*
 * Question answer formats are free text or yes/no, numbered from 1.
 */
namespace CyneNor.Models
{
    public enum QuestionType
    {
        TextInput = 1,
        YesNo = 2
    }
}
