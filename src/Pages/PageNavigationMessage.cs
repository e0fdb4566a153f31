/*
 * Messenger payload that carries the target PageId, read back through Value.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace VelocityX.Pages;

public class PageNavigationMessage(PageId targetPageId) : ValueChangedMessage<PageId>(targetPageId);
