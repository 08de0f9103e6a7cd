/*
 * Two grammatical voices a form can take: active or passive.
 */
namespace IxriRel {
  public enum GrammarVoice {
    Active,
    Passive
  }
}
