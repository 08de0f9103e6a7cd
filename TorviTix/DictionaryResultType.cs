/*
 * Kinds of entry a dictionary lookup can return, including notes.
 */
using ProtoBuf;


namespace TorviTix
{
    public enum DictionaryResultType { Verb, Noun, Expression, Conjugation, Adjective, Adverb, Pronoun, Participle, Interjection, Other, Similar, Preposition, None, Note }
}
